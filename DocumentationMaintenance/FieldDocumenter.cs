/*
 * Builds and inserts XML doc comments for fields and constants. As with enum members, the input
 * can be a parsed constant or field, a code-model CodeVariable2, or a syntax declarator resolved
 * through reflection. Each constructor sets lineIndex to modifier flags and may also set
 * ReturnType and IsReturnNullable; GetSummaryTemplate feeds these into FieldRuleArgs to pick a
 * rule. GetMemberTemplate inserts the result only when it is non-null.
 */
using System;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using TalreLio.GhostDoc;
using EnvDTE;
using EnvDTE80;
using TalreLio.LorvoLor;

namespace DocumentationMaintenance
{
	internal class FieldDocumenter : CodeMemberComment
	{
		public FieldDocumenter(ProjectFileContext context, IConstant constant, bool inheritedDocumented, bool isAutoImplemented)
			: base(context, constant, inheritedDocumented, isAutoImplemented)
		{
			// Parsed constants get both the Const and Static bits added on top of the lineIndex
			// value set by the base constructor.
			lineIndex |= (int)MemberModifiers.Const;
			lineIndex |= (int)MemberModifiers.Static;
		}

		public FieldDocumenter(ProjectFileContext context, IField field, bool inheritedDocumented, bool isAutoImplemented)
			: base(context, field, inheritedDocumented, isAutoImplemented)
		{
		}

		public FieldDocumenter(ProjectFileContext context, CodeVariable2 variable2, CodeLanguage codeLanguage, bool inheritedDocumented, bool isAutoImplemented)
			: base(context, variable2, codeLanguage, variable2.Access, variable2.DocComment, variable2.Name, variable2.Type, inheritedDocumented, isAutoImplemented)
		{
			projectFile = context.GetProjectFile();
			// Plain instance fields keep the base lineIndex. A shared, non-constant public field
			// becomes ToMemberModifiers(public access) | Static.
			if (variable2.IsConstant || variable2.IsShared)
			{
				MemberModifiers newModifiers = ToMemberModifiers(variable2.Access);
				if (variable2.IsConstant)
				{
					newModifiers |= MemberModifiers.Const;
				}
				if (variable2.IsShared)
				{
					newModifiers |= MemberModifiers.Static;
				}
				lineIndex = (int)newModifiers;
			}
			// Nullability is read from the code-model type string rather than from a symbol.
			IsReturnNullable = CodeDomHelper.IsNullableType(variable2.Type);
		}

		public FieldDocumenter(ProjectFileContext context, object semanticModel, object declaration, object declarator, CodeLanguage codeLanguage, bool inheritedDocumented)
			: base(context, semanticModel, ModelExtensionsReflection.GetGetDeclaredSymbol().Invoke(null, new object[] { semanticModel, declarator, null }), declaration, codeLanguage, inheritedDocumented)
		{
			if (SourceSymbol != null)
			{
				// ReturnType and IsReturnNullable change only when the symbol is a field symbol
				// with a non-null type. Otherwise the base values stand.
				if (FieldSymbolAccessor.FieldSymbolType().IsAssignableFrom(SourceSymbol.GetType()))
				{
					object fieldType = FieldSymbolAccessor.FieldTypeProperty().GetValue(SourceSymbol, null);
					if (fieldType != null)
					{
						// The ApiTopicWriter service provides both the trimmed type name and the
						// nullability check for the reflected field type.
						var topicWriter = (ApiTopicWriter)ServiceManager.Services.GetService(typeof(ApiTopicWriter));
						ReturnType = topicWriter.GetTrimmedName(fieldType);
						IsReturnNullable = topicWriter.IsNullableType(fieldType);
					}
				}
			}
		}

		public override string GetSummaryTemplate()
		{
			if (!String.IsNullOrEmpty(ContentSeparator()))
			{
				return ContentSeparator();
			}

			if (sourceText == null)
			{
				return null;
			}

			// The args carry lineIndex, so Const and Static bits can select a different rule than
			// an instance field would.
			FieldRuleArgs args = new FieldRuleArgs(Rules(), ParentKind, ParentFullName, TypeParameters, lineIndex,
				ReturnType, IsReturnNullable, sourceText, generatedComment, String.Empty, language2, null);
			FieldRule rule = Rules().FieldRules.FindMatchingRule(args);
			if (rule == null)
			{
				throw new InvalidOperationException("No default rule for fields found.");
			}

			// Exclude and inheritdoc tags in the existing comment suppress generation, but only
			// after a rule was found.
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
			if (ret == null)
			{
				return null;
			}

			DocCommentUpdater.InsertDocComment(element, language2, owner2, ret, generatedComment, projectFile, region, isInline, simplify);
			return ret;
		}

		public override string GetTypeTemplate(bool simplify)
		{
			// ExcludeMarkup is inserted without any rule lookup.
			string xml = ExcludeMarkup;
			DocCommentUpdater.InsertDocComment(element, language2, owner2, xml, generatedComment, projectFile, region, isInline, simplify);
			return xml;
		}

		public override void InsertComment(TextSelection selection)
		{
			if ((owner2 is IClassContent) || IsCommentTarget(owner2))
			{
				// False is passed to the toggler here, whereas the enum member documenter passes
				// true.
				CommentToggler.ToggleComment(selection, false);
				return;
			}

			// For any other owner, owner2 must be a CodeVariable2, and its header start point
			// anchors the toggle.
			CommentToggler.ToggleCommentAt(selection, false, ((CodeVariable2)owner2).GetStartPoint(vsCMPart.vsCMPartHeader));
		}
	}
}
