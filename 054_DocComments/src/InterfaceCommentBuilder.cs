using EnvDTE;
using EnvDTE80;
using TalreLio.GhostDoc;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.LorvoLor;

namespace DocComments
{
	internal class InterfaceCommentBuilder : TypeDocumentation
	{
		public InterfaceCommentBuilder(CommentContext package, IInterface member, bool cleanOldComment, bool ignoreSettings) :
			base(package, member, cleanOldComment, ignoreSettings)
		{

		}

		public InterfaceCommentBuilder(CommentContext package, CodeInterface2 ci, CodeLanguage language, bool cleanOldComment, bool ignoreSettings) : 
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
			typeParameterNames = CodeModelHelper.GetInterfaceTypeParameters(ci, Language);
		}

		public override string BuildComment()
		{
			// A validation error message is returned as the comment text, so callers insert it
			// like a generated comment and no rule lookup happens.
			if (!string.IsNullOrEmpty(GetValidationError()))
			{
				return GetValidationError();
			}

			// Null here makes InsertComment skip insertion and return null.
			if (member == null)
			{
				return null;
			}

			InterfaceRuleArgs args = new InterfaceRuleArgs(
				GetSettings(),
				ignoreSettings,
				member,
				typeParameterNames,
				formattingOptions,
				Language);

			InterfaceRule rule = GetSettings().InterfaceRules.FindMatchingRule(args);

			// A configuration with no interface rule matching these arguments fails with an
			// exception rather than yielding an empty comment.
			if (rule == null)
			{
				throw new ConfigurationException("No default rule for interface found.");
			}

			string comment = XmlDocBuilder.BuildForType<InterfaceRuleArgs>(template, rule, args);

			return comment;
		}

		public override string InsertComment(bool performAppendTest)
		{
			string text = BuildComment();
			if (text == null)
			{
				return null;
			}

			DocCommentInserter.InsertDocComment(context, Language, codeElement, text, formattingOptions, template, region, cleanOldComment, performAppendTest);

			return text;
		}

		public override string InsertTemplate(bool performAppendTest)
		{
			string comment = CodeCommentBase.Template;

			DocCommentInserter.InsertDocComment(context, Language, codeElement, comment, formattingOptions, template, region, cleanOldComment, performAppendTest);

			return comment;
		}

		public override void WriteCommentTo(TextSelection selection)
		{
			// IClassContent elements get no explicit start point; anything else is cast to
			// CodeInterface2, which throws for other types.
			if (codeElement is IClassContent)
			{
				CommentWriter.ActivateOuterCommentSelection(selection, false);
			}
			else
			{
				CommentWriter.ActivateOuterCommentSelection(selection, false, ((CodeInterface2)codeElement).GetStartPoint(EnvDTE.vsCMPart.vsCMPartHeader));
			}
		}
	}
}
