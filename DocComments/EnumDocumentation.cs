/*
 * Builds documentation comments for enums from either a parsed IEnum or a CodeEnum from the code
 * model. Neither constructor adds state beyond what TypeDocumentation sets. BuildComment matches
 * an EnumRule and renders it with XmlDocBuilder.BuildForType, using currentFileContent.
 * InsertComment and InsertTemplate hand the resulting text to DocCommentInserter along with the
 * existing comment and commentStart.
 */
using System;
using EnvDTE;
using EnvDTE80;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.GhostDoc;
using TalreLio.LorvoLor;

namespace DocComments
{
	/// <summary>
	/// Enums have no type parameters or parameters, so the rule arguments hold only modifiers,
	/// _name, existing comment and language.
	/// </summary>
	internal class EnumDocumentation : TypeDocumentation
	{
		public EnumDocumentation(CommentContext namespaceName, IEnum type, bool isXml, bool reparse) : base(namespaceName, type, isXml, reparse)
		{
		}

		public EnumDocumentation(CommentContext namespaceName, CodeEnum type, CodeLanguage language, bool isXml, bool reparse) 
			: base(namespaceName, type, language, type.Access, type.DocComment, type.FullName, isXml, reparse)
		{
		}

		public override string BuildComment()
		{
			// A non-empty result here is returned as the comment, skipping the _name check and rule
			// matching.
			if (!string.IsNullOrEmpty(GetPresetComment()))
				return GetPresetComment();

			if (_name == null)
			{
				return null;
			}
			
			var renderArgs = new EnumRuleArgs(GetConfiguration(),
				modifiers,
				_name,
				existingComment,
				language);

			// The first matching rule is chosen from the configuration's EnumRules. A null result
			// means even a default rule is missing.
			EnumRule rule = GetConfiguration().EnumRules.FindMatchingRule(renderArgs);
			if (rule == null)
			{
				throw new InvalidOperationException("No default rule for enum found.");
			}

			string comment = XmlDocBuilder.BuildForType(currentFileContent, rule, renderArgs);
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
			// The separator Template is inserted instead of a rule-rendered comment, and no _name
			// check is made.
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
			if (member is IClassContent)
			{
				CommentWriter.SetActivePoint(selection, true);
			}
			else
			{
				// Non-IClassContent members are the CodeEnum stored by the code-model constructor,
				// so the cast takes that enum's header start as the caret point.
				CommentWriter.SetActivePoint(selection, true, ((CodeEnum)member).GetStartPoint(
					vsCMPart.vsCMPartHeader));
			}
		}
	}
}
