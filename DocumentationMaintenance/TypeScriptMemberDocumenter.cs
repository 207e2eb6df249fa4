/*
 * Builds and inserts documentation comments for a TypeScript member matched against the member
 * variable rules. The constructor records the member's return type and parent name,
 * GetSummaryTemplate turns them into FieldRuleArgs, finds a matching rule and builds the text with
 * DocCommentBuilder2, and GetMemberTemplate writes that text into the document through
 * DocCommentUpdater. GetTypeTemplate inserts the exclude markup instead, and InsertComment toggles
 * a comment at the selection.
 */
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.GhostDoc;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.LorvoLor;
using System;

namespace DocumentationMaintenance {
	internal class TypeScriptMemberDocumenter : CodeMemberComment {

		#region Constructors

		public TypeScriptMemberDocumenter(ProjectFileContext context, ITypeScriptMember member, bool refresh, bool includeParametersWithFormatString) :
			base(context, member, member.Name, refresh, includeParametersWithFormatString, CodeLanguage.TypeScript) {
			// A member with no return type or no parent gets empty strings here, so the rule
			// arguments receive empty text rather than null for these two values.
			ReturnType = member.ReturnType != null ? member.ReturnType.FullName : string.Empty;
			ParentFullName = member.Parent != null ? member.Parent.FullyQualifiedName : string.Empty;
		}

		#endregion Constructors

		#region Public Methods

		public override string GetSummaryTemplate() {
			// A non-empty content separator skips the rule lookup entirely and is returned as the
			// comment text.
			if (!string.IsNullOrEmpty(ContentSeparator())) {
				return ContentSeparator();
			}

			if (sourceText == null) {
				return null;
			}

			FieldRuleArgs args =
				new FieldRuleArgs(Rules(), ParentKind, ParentFullName, TypeParameters, lineIndex, ReturnType, IsReturnNullable, sourceText, generatedComment, string.Empty, language2, null);

			// The rule lookup runs before the exclude and inheritdoc checks, so a missing rule
			// throws even when the generated comment would have been skipped.
			TypeScriptMemberVariableRule rule = Rules().TypeScriptMemberVariableRules.FindMatchingRule(args);

			if (rule == null) {
				throw new Exception("No default rule for fields found.");
			}
			// An exclude or inheritdoc tag already in the generated comment means no text is
			// built, and the null tells GetMemberTemplate to insert nothing.
			if (CommentGeneratorBase.IsExcludeTag(generatedComment) || CommentGeneratorBase.IsInheritDocTag(generatedComment)) {
				return null;
			}
			// An excluded member still gets a comment only when its rule is
			// enabled.
			if (IsExcluded()) {
				if (!rule.Enabled) {
					return null;
				}
			}

			string result = DocCommentBuilder2.BuildDocComment(element, rule, args, owner2);

			return result;
		}

		public override string GetMemberTemplate(bool format) {
			string memberXml = GetSummaryTemplate();
			if (memberXml == null) {
				return null;
			}

			DocCommentUpdater.InsertDocComment(element,
			                                   language2,
			                                   owner2,
			                                   memberXml,
			                                   generatedComment,
			                                   projectFile,
			                                   region,
			                                   isInline,
			                                   format);
			return memberXml;
		}

		public override string GetTypeTemplate(bool format) {
			string memberXml = CommentGeneratorBase.ExcludeMarkup;

			DocCommentUpdater.InsertDocComment(element,
			                                   language2,
			                                   owner2,
			                                   memberXml,
			                                   generatedComment,
			                                   projectFile,
			                                   region,
			                                   isInline,
			                                   format);

			return memberXml;
		}

		public override void InsertComment(EnvDTE.TextSelection textSelection) {
			if (owner2 is ITypeScriptMember) {
				CommentToggler.ToggleComment(textSelection, false);
			}
		}

		#endregion Public Methods
	}
}
