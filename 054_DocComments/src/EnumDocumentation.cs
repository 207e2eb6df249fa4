using System;
using EnvDTE;
using EnvDTE80;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.GhostDoc;

namespace DocComments
{
	/// <summary>
	/// Enums have no type parameters or parameters, so the rule arguments hold only modifiers,
	/// name, existing comment and language.
	/// </summary>
	internal class EnumDocumentation : TypeDocumentation
	{
		/// <summary>
		/// Parser path. The enum is cast to IClassBase to reuse the shared base constructor.
		/// </summary>
		public EnumDocumentation(CommentContext package, IEnum type, bool isUpdate, bool useParser) : base(package, (IClassBase)type, isUpdate, useParser)
		{
		}

		public EnumDocumentation(CommentContext package, CodeEnum type, CodeLanguage language, bool isUpdate, bool useParser) 
			: base(package, type, language, type.Access, type.DocComment, type.FullName, isUpdate, useParser)
		{
		}

		public override string BuildComment()
		{
			// A non-empty result here is returned as the comment, skipping the name check and rule
			// matching.
			if (!string.IsNullOrEmpty(GetLanguageSpecificFileName()))
				return GetLanguageSpecificFileName();

			if (name == null)
			{
				return null;
			}
			
			var renderArgs = EnumRuleArgs.Create(GetLanguagePreferences(),
				modifiers,
				name,
				existingComment,
				language);

			EnumRule rule = GetLanguagePreferences().EnumRules.GetMatchingRule(renderArgs);
			if (rule == null)
			{
				// A missing matching enum rule throws rather than returning null.
				throw new InvalidOperationException("No default rule for enum found.");
			}

			string comment = XmlDocBuilder.Build(activePrjSettingsKey, rule, renderArgs);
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
			// Inserts the separator text in place of a rendered enum comment.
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
			// Parser-model objects keep the current selection. Code-model enums scroll to their
			// header start point.
			if (codeObj is IClassContent)
			{
				CommentWriter.ScrollToBeginning(selection, true);
			}
			else
			{
				CommentWriter.ScrollToBeginning(selection, true, ((CodeEnum)codeObj).GetStartPoint(
					vsCMPart.vsCMPartHeader));
			}
		}
	}
}
