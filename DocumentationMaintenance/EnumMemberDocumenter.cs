/*
 * Builds and inserts XML doc comments for enum members. The documenter can be created from a
 * parsed member, from a Visual Studio code-model variable, or from a syntax declaration whose
 * symbol is resolved through reflection. GetSummaryTemplate matches a field rule and builds the
 * comment text. GetMemberTemplate inserts that text, while GetTypeTemplate inserts ExcludeMarkup
 * instead.
 */
using System;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.GhostDoc;
using EnvDTE;
using EnvDTE80;
using TalreLio.LorvoLor;

namespace DocumentationMaintenance
{
	internal class EnumMemberDocumenter : CodeMemberComment
	{
		public EnumMemberDocumenter(ProjectFileContext context, IEnumMember enumMemeber, bool inheritedDocumented, bool isAutoImplemented)
			: base(context, enumMemeber, inheritedDocumented, isAutoImplemented)
		{
		}

		public EnumMemberDocumenter(ProjectFileContext context, CodeVariable2 element, CodeLanguage codeLanguage, bool inheritedDocumented, bool isAutoImplemented)
			: base(context, element, codeLanguage, element.Access, element.DocComment, element.Name, element.Type, inheritedDocumented, isAutoImplemented)
		{
			// Enum members count as constants for rule matching: the access flags combined with
			// Const, as in ToMemberModifiers(public access) | Const, are stored as an int in
			// lineIndex and passed into FieldRuleArgs.
			MemberModifiers newModifiers = ToMemberModifiers(element.Access);
			newModifiers |= MemberModifiers.Const;
			lineIndex = (int)newModifiers;
		}

		/// <summary>
		/// The symbol comes from reflectively invoking a static GetDeclaredSymbol with the
		/// declaration itself and a null third argument.
		/// </summary>
		public EnumMemberDocumenter(ProjectFileContext context, object semanticModel, object declaration, CodeLanguage codeLanguage, bool inheritedDocumented)
			: base(context, semanticModel, ModelExtensionsReflection.GetGetDeclaredSymbol().Invoke(null, new object[] { semanticModel, declaration, null }), declaration, codeLanguage, inheritedDocumented)
		{
		}

		public override string GetSummaryTemplate()
		{
			// A non-empty ContentSeparator result skips all rule matching and is returned
			// unchanged.
			if (!String.IsNullOrEmpty(ContentSeparator()))
			{
				return ContentSeparator();
			}

			if (sourceText == null)
			{
				return null;
			}

			FieldRuleArgs args = new FieldRuleArgs(Rules(), ParentKind, ParentFullName, TypeParameters, lineIndex,
				ReturnType, IsReturnNullable, sourceText, generatedComment, String.Empty, language2, null);
			FieldRule rule = Rules().FieldRules.FindMatchingRule(args);
			// The rule lookup comes before the tag checks, so a missing field rule throws even for
			// comments that would otherwise be skipped.
			if (rule == null)
			{
				throw new InvalidOperationException("No default rule for fields found.");
			}

			if (IsExcludeTag(generatedComment) || IsInheritDocTag(generatedComment))
			{
				return null;
			}

			// Excluded members are still documented when the rule is
			// enabled.
			if (IsExcluded())
			{
				if (!rule.Enabled)
				{
					return null;
				}
			}

			string add = String.Empty;
			// The builder receives this documenter when owner2 is the comment target, and owner2
			// itself otherwise.
			if (IsCommentTarget(owner2))
			{
				add = DocCommentBuilder2.BuildDocComment(element, rule, args, this);
			}
			else
			{
				add = DocCommentBuilder2.BuildDocComment(element, rule, args, owner2);
			}

			return add;
		}

		public override string GetMemberTemplate(bool simplify)
		{
			string ret = GetSummaryTemplate();
			// A null template means nothing is inserted.
			if (ret == null)
			{
				return null;
			}

			DocCommentUpdater.InsertDocComment(element, language2, owner2, ret, generatedComment, projectFile, region, isInline, simplify);
			return ret;
		}

		public override string GetTypeTemplate(bool simplify)
		{
			string xml = ExcludeMarkup;
			DocCommentUpdater.InsertDocComment(element, language2, owner2, xml, generatedComment, projectFile, region, isInline, simplify);
			return xml;
		}

		public override void InsertComment(TextSelection selection)
		{
			if ((owner2 is IClassContent) || IsCommentTarget(owner2))
			{
				CommentToggler.ToggleComment(selection, true);
				return;
			}

			// In this branch owner2 must be a CodeVariable2, and the toggle is placed at its
			// header start point.
			CommentToggler.ToggleCommentAt(selection, true, ((CodeVariable2)owner2).GetStartPoint(vsCMPart.vsCMPartHeader));
		}
	}
}
