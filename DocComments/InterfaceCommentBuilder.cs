/*
 * Builds and inserts XML doc comments for interfaces, from either an IInterface or a Visual Studio
 * CodeInterface2. BuildComment prefers a preset comment; otherwise it matches the configured
 * interface rules against modifiers, type parameters, existing comment and language, and renders
 * the matched rule. InsertComment and InsertTemplate pass the text to DocCommentInserter with the
 * file content and comment start held in the base class.
 */
using System.Configuration;
using EnvDTE;
using EnvDTE80;
using TalreLio.GhostDoc;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.LorvoLor;

namespace DocComments
{
	internal class InterfaceCommentBuilder : TypeDocumentation
	{
		public InterfaceCommentBuilder(CommentContext namespaceName, IInterface _name, bool isXml, bool modifiers) :
			base(namespaceName, _name, isXml, modifiers)
		{

		}

		public InterfaceCommentBuilder(CommentContext namespaceName, CodeInterface2 ci, CodeLanguage language, bool isXml, bool modifiers) : 
			base(namespaceName,
				 ci,
				 language,
				 ci.Access,
                 ci.DocComment,
			     ci.FullName,
				 isXml,
				 modifiers)
		{
			// Only this constructor loads the project file content and type parameters; the
			// IInterface constructor leaves both to the base class, yet BuildComment and the
			// insert methods read them.
			currentFileContent = namespaceName.GetProjectFile();
			typeParameterNames = CodeModelHelper.GetInterfaceTypeParameters(ci, language);
		}

		public override string BuildComment()
		{
			if (!string.IsNullOrEmpty(GetPresetComment()))
			{
				return GetPresetComment();
			}

			// Null here makes InsertComment skip insertion and return null.
			if (_name == null)
			{
				return null;
			}

			InterfaceRuleArgs args = new InterfaceRuleArgs(
				GetConfiguration(),
				modifiers,
				_name,
				typeParameterNames,
				existingComment,
				language);

			// Finding no match means the configuration has no fallback rule, so this throws a
			// ConfigurationException instead of returning null.
			InterfaceRule rule = GetConfiguration().InterfaceRules.FindMatchingRule(args);

			if (rule == null)
			{
				throw new ConfigurationException("No default rule for interface found.");
			}

			string comment = XmlDocBuilder.BuildForType<InterfaceRuleArgs>(currentFileContent, rule, args);

			return comment;
		}

		public override string InsertComment(bool performAppendTest)
		{
			string text = BuildComment();
			if (text == null)
			{
				return null;
			}

			DocCommentInserter.InsertDocComment(namespaceName, language, member, text, existingComment, currentFileContent, commentStart, isXml, performAppendTest);

			return text;
		}

		public override string InsertTemplate(bool performAppendTest)
		{
			// The template path skips BuildComment, so neither the preset check nor rule matching
			// runs here.
			string comment = CodeCommentBase.Template;

			DocCommentInserter.InsertDocComment(namespaceName, language, member, comment, existingComment, currentFileContent, commentStart, isXml, performAppendTest);

			return comment;
		}

		public override void WriteCommentTo(TextSelection selection)
		{
			// Class-content members set the active point without a position; otherwise the caret
			// goes to the interface header's start point.
			if (member is IClassContent)
			{
				CommentWriter.SetActivePoint(selection, false);
			}
			else
			{
				CommentWriter.SetActivePoint(selection, false, ((CodeInterface2)member).GetStartPoint(EnvDTE.vsCMPart.vsCMPartHeader));
			}
		}
	}
}
