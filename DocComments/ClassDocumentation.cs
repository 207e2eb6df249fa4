using System;
using EnvDTE;
using EnvDTE80;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.GhostDoc;
using TalreLio.LorvoLor;

namespace DocComments
{
	/// <summary>
	/// Writes and inserts class comments from the matching class rule.
	/// </summary>
	internal class ClassDocumentation : TypeDocumentation
	{
		public ClassDocumentation(CommentContext namespaceName, IClassBase type, bool isXml, bool reparse) 
			: base(namespaceName, type, isXml, reparse)
		{
		}

		public ClassDocumentation(CommentContext namespaceName, CodeClass2 type, CodeLanguage language, bool isXml, bool reparse) 
			: base(namespaceName, type, language, type.Access, type.DocComment, type.FullName, isXml, reparse)
		{
			currentFileContent = namespaceName.GetProjectFile();
			// Generic classes get the Generic flag on top of their access modifiers, so the rule
			// lookup can tell them apart from non-generic classes.
			if (type.IsGeneric)
			{
				var newModifiers = PrepareMemberModifiers(type.Access) | MemberModifiers.Generic;
				modifiers = (int) newModifiers;
			}

			typeParameterNames = CodeModelHelper.GetClassTypeParameters(type, language);
		}

		public override string BuildComment()
		{
			// A non-empty result here is used as the comment itself, and the _name check and rule
			// matching are skipped.
			if (!string.IsNullOrEmpty(GetPresetComment()))
				return GetPresetComment();

			if (_name == null)
			{
				return null;
			}

			ClassRuleArgs args = new ClassRuleArgs(GetConfiguration(),
				modifiers,
				_name,
				typeParameterNames,
				existingComment,
				language);

			ClassRule rule = GetConfiguration().ClassRules.FindMatchingRule(args);
			if (rule == null)
			{
				// A missing matching rule is a configuration error and throws, unlike a missing
				// _name, which returns null.
				throw new InvalidOperationException("No default rule for classes found.");
			}

			string comment = XmlDocBuilder.BuildForType(currentFileContent, rule, args);

			return comment;
		}

		public override string InsertComment(bool forParentNode)
		{
			string comment = BuildComment();
			if (comment == null)
			{
				return null;
			}

			DocCommentInserter.InsertDocComment(namespaceName,
				language,
				member,
				comment,
				existingComment,
				currentFileContent,
				commentStart,
				isXml,
				forParentNode);

			return comment;
		}

		public override string InsertTemplate(bool forParentNode)
		{
			// Inserts the separator text instead of a rule-rendered comment, with the same
			// existing-comment and commentStart handling.
			string comment = Template;

			DocCommentInserter.InsertDocComment(namespaceName,
				language,
				member,
				comment,
				existingComment,
				currentFileContent,
				commentStart,
				isXml,
				forParentNode);

			return comment;
		}

		public override void WriteCommentTo(TextSelection selection)
		{
			// Parser-model objects keep the current selection. Code-model objects scroll to the
			// class header start point.
			if (member is IClassContent)
			{
				CommentWriter.SetActivePoint(selection, false);
			}
			else
			{
				CommentWriter.SetActivePoint(selection, false, ((CodeClass2)member).GetStartPoint(
					vsCMPart.vsCMPartHeader));
			}
		}
	}
}
