using System;
using EnvDTE;
using EnvDTE80;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.GhostDoc;

namespace DocComments
{
	/// <summary>
	/// Writes and inserts class comments from the matching class rule.
	/// </summary>
	internal class ClassDocumentation : TypeDocumentation
	{
		public ClassDocumentation(CommentContext package, IClassBase type, bool isUpdate, bool useParser) 
			: base(package, type, isUpdate, useParser)
		{
		}

		public ClassDocumentation(CommentContext package, CodeClass2 type, CodeLanguage language, bool isUpdate, bool useParser) 
			: base(package, type, language, type.Access, type.DocComment, type.FullName, isUpdate, useParser)
		{
			activePrjSettingsKey = package.GetProjectFile();
			// Generic classes get the Generic flag on top of their access modifiers, so the rule
			// lookup can tell them apart from non-generic classes.
			if (type.IsGeneric)
			{
				var newModifiers = GetModifiers(type.Access) | MemberModifiers.Generic;
				modifiers = (int) newModifiers;
			}

			typeParameterNames = CodeModelHelper.GetClassTypeParameters(type, language);
		}

		public override string BuildComment()
		{
			// A non-empty result here is used as the comment itself, and the name check and rule
			// matching are skipped.
			if (!string.IsNullOrEmpty(GetLanguageSpecificFileName()))
				return GetLanguageSpecificFileName();

			if (name == null)
			{
				return null;
			}

			ClassRuleArgs args = ClassRuleArgs.Create(GetLanguagePreferences(),
				modifiers,
				name,
				typeParameterNames,
				existingComment,
				language);

			ClassRule rule = GetLanguagePreferences().ClassRules.GetMatchingRule(args);
			if (rule == null)
			{
				// A missing matching rule is a configuration error and throws, unlike a missing
				// name, which returns null.
				throw new InvalidOperationException("No default rule for classes found.");
			}

			string comment = XmlDocBuilder.Build(activePrjSettingsKey, rule, args);

			return comment;
		}

		public override string InsertComment(bool forParentNode)
		{
			string comment = BuildComment();
			if (comment == null)
			{
				return null;
			}

			DocCommentInserter.InsertDocComment(package,
				language,
				codeObj,
				comment,
				existingComment,
				activePrjSettingsKey,
				region,
				isUpdate,
				forParentNode);

			return comment;
		}

		public override string InsertTemplate(bool forParentNode)
		{
			// Inserts the separator text instead of a rule-rendered comment, with the same
			// existing-comment and region handling.
			string comment = SeparatorComment;

			DocCommentInserter.InsertDocComment(package,
				language,
				codeObj,
				comment,
				existingComment,
				activePrjSettingsKey,
				region,
				isUpdate,
				forParentNode);

			return comment;
		}

		public override void WriteCommentTo(TextSelection selection)
		{
			// Parser-model objects keep the current selection. Code-model objects scroll to the
			// class header start point.
			if (codeObj is IClassContent)
			{
				CommentWriter.ScrollToBeginning(selection, false);
			}
			else
			{
				CommentWriter.ScrollToBeginning(selection, false, ((CodeClass2)codeObj).GetStartPoint(
					vsCMPart.vsCMPartHeader));
			}
		}
	}
}
