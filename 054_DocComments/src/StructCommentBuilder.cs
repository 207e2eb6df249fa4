using System;
using EnvDTE;
using EnvDTE80;
using TalreLio.GhostDoc;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.LorvoLor;

namespace DocComments
{
	internal class StructCommentBuilder : TypeDocumentation
	{
		public StructCommentBuilder(CommentContext package, IStruct member, bool cleanOldComment, bool ignoreSettings) :
			base(package, member, cleanOldComment, ignoreSettings)
		{

		}

		public StructCommentBuilder(CommentContext package, CodeStruct2 ci, CodeLanguage language, bool cleanOldComment, bool ignoreSettings) : 
			base(package,
				 ci,
				 language,
				 XmlDocument.GetCommentString(ci),
                 IndentChars.GetSpaces(ci),
			     XmlDocument.GetLineEnding(ci),
				 cleanOldComment,
				 ignoreSettings)
		{
			template = package.GetProjectFile();
			typeParameterNames = CodeModelHelper.GetStructTypeParameters(ci, Language);
		}

		public override string BuildComment()
		{
			// A validation error message is returned in place of the generated comment, before any
			// rule lookup.
			if (!string.IsNullOrEmpty(GetValidationError()))
			{
				return GetValidationError();
			}

			// Null here makes InsertComment insert nothing and return null.
			if (member == null)
			{
				return null;
			}

			StructRuleArgs args = new StructRuleArgs(
				GetSettings(),
				ignoreSettings,
				member,
				typeParameterNames,
				this.formattingOptions,
				this.Language);

			StructRule rule = GetSettings().StructRules.FindMatchingRule(args);

			// Settings with no matching struct rule are a configuration fault, reported by
			// exception instead of an empty comment.
			if (rule == null)
			{
				throw new ConfigurationException("No default rule for struct found.");
			}

			string comment = XmlDocBuilder.BuildForType<StructRuleArgs>(template, rule, args);

			return comment;
		}

		public override string InsertComment(bool performAppendTest)
		{
			String text = BuildComment();
			if (text == null)
			{
				return null;
			}

			DocCommentInserter.InsertDocComment(context, Language, codeElement, text, formattingOptions, template, region, cleanOldComment, performAppendTest);

			return text;
		}

		public override string InsertTemplate(bool performAppendTest)
		{
			// The placeholder is inserted without validation or rule lookup.
			string comment = CodeCommentBase.Template;

			DocCommentInserter.InsertDocComment(context, Language, codeElement, comment, formattingOptions, template, region, cleanOldComment, performAppendTest);

			return comment;
		}

		public override void WriteCommentTo(TextSelection selection)
		{
			// IClassContent elements select without a start point; others are cast to CodeStruct2,
			// which throws for any other type.
			if (codeElement is IClassContent)
			{
				CommentWriter.ActivateOuterCommentSelection(selection, false);
			}
			else
			{
				CommentWriter.ActivateOuterCommentSelection(selection, false, ((CodeStruct2)codeElement).GetStartPoint(EnvDTE.vsCMPart.vsCMPartHeader));
			}
		}
	}
}
