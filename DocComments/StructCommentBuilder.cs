/*
 * Produces XML doc comments for structs and writes them into the source, starting from either an
 * IStruct or a Visual Studio CodeStruct2. A non-empty preset comment is used as is; otherwise the
 * struct rules in the configuration are matched on modifiers, type parameters, existing comment
 * and language, and XmlDocBuilder renders the matched rule. The insert methods send the result, or
 * the fixed template, to DocCommentInserter at the stored comment start.
 */
using System.Configuration;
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
		public StructCommentBuilder(CommentContext namespaceName, IStruct _name, bool isXml, bool modifiers) :
			base(namespaceName, _name, isXml, modifiers)
		{

		}

		public StructCommentBuilder(CommentContext namespaceName, CodeStruct2 ci, CodeLanguage language, bool isXml, bool modifiers) : 
			base(namespaceName,
				 ci,
				 language,
				 ci.Access,
                 ci.DocComment,
			     ci.FullName,
				 isXml,
				 modifiers)
		{
			// The CodeStruct2 constructor alone fills the file content and struct type parameters
			// here; rule matching and insertion both depend on them.
			currentFileContent = namespaceName.GetProjectFile();
			typeParameterNames = CodeModelHelper.GetStructTypeParameters(ci, language);
		}

		public override string BuildComment()
		{
			if (!string.IsNullOrEmpty(GetPresetComment()))
			{
				return GetPresetComment();
			}

			// Null here makes InsertComment insert nothing and return null.
			if (_name == null)
			{
				return null;
			}

			StructRuleArgs args = new StructRuleArgs(
				GetConfiguration(),
				modifiers,
				_name,
				typeParameterNames,
				this.existingComment,
				this.language);

			// Rules are matched against the full argument set, so a change in modifiers or type
			// parameters can select a different rule.
			StructRule rule = GetConfiguration().StructRules.FindMatchingRule(args);

			if (rule == null)
			{
				// A null match means no default struct rule is configured, which is reported as a
				// configuration error rather than an empty comment.
				throw new ConfigurationException("No default rule for struct found.");
			}

			string comment = XmlDocBuilder.BuildForType<StructRuleArgs>(currentFileContent, rule, args);

			return comment;
		}

		public override string InsertComment(bool performAppendTest)
		{
			String text = BuildComment();
			if (text == null)
			{
				return null;
			}

			DocCommentInserter.InsertDocComment(namespaceName, language, member, text, existingComment, currentFileContent, commentStart, isXml, performAppendTest);

			return text;
		}

		public override string InsertTemplate(bool performAppendTest)
		{
			string comment = CodeCommentBase.Template;

			DocCommentInserter.InsertDocComment(namespaceName, language, member, comment, existingComment, currentFileContent, commentStart, isXml, performAppendTest);

			return comment;
		}

		public override void WriteCommentTo(TextSelection selection)
		{
			if (member is IClassContent)
			{
				CommentWriter.SetActivePoint(selection, false);
			}
			else
			{
				// Points the caret at the struct header's start when the member is not class
				// content.
				CommentWriter.SetActivePoint(selection, false, ((CodeStruct2)member).GetStartPoint(EnvDTE.vsCMPart.vsCMPartHeader));
			}
		}
	}
}
