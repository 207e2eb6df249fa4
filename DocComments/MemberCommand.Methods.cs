/*
 * Builds and inserts documentation comments for script functions. The constructor turns each
 * script parameter into a rule argument that carries only the parameter's name. BuildComment then
 * packs these and the function's context into method rule arguments, finds the matching JavaScript
 * function rule and renders it. InsertComment or InsertTemplate writes the result into the source.
 */
using System;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.GhostDoc;
using TalreLio.LorvoLor;
using EnvDTE;

namespace DocComments
{
	internal class ScriptFunctionCommentGenerator : CodeMemberComment
	{
		private ParameterRuleArgs[] _parameters;

		public ScriptFunctionCommentGenerator(CommentContext context,
											  IScriptFunction member,
											  bool excludeIndents,
											  bool excludeSummaryIndent)
											  : base(context, member, member.Name, excludeIndents, excludeSummaryIndent)
		{
			// Script functions carry no signature text or identifier map, so both start cleared
			// and are passed as null to the rule arguments.
			detailedSignature = null;
			AttributeMap = null;

			// An empty array, not null, is kept when the function has no parameter collection.
			_parameters = new ParameterRuleArgs[0];
			ScriptParameterCollection paramCollection = member.Parameters;
			if (paramCollection != null)
			{
				int count = paramCollection.Count;

				_parameters = new ParameterRuleArgs[count];
				for (int i = 0; i < count; i++)
				{
					IScriptParameter param = paramCollection[i];
					// Script parameters have no declared type, so each one gets an empty type
					// name, not nullable and modifier 0.
					ParameterRuleArgs args = new ParameterRuleArgs(GetConfiguration(),
																   string.Empty,
																   false,
																   param.Name,
																   0,
																   language);
					_parameters[i] = args;
				}
			}
		}

		#region Member's members

		public ParameterRuleArgs[] GetParameterRules()
		{
			return _parameters;
		}

		/// <summary>
		/// Returns a preset comment first, null for an unnamed function, and otherwise renders the
		/// first matching JavaScript function rule; the absence of any matching rule throws.
		/// </summary>
		public override string BuildComment()
		{
			if (!string.IsNullOrEmpty(GetPresetComment()))
				return GetPresetComment();
			if (null == _name)
				return null;

			MethodRuleArgs args = new MethodRuleArgs(GetConfiguration(),
													 ParentKind,
													 ParentFullName,
													 TypeParameters,
													 modifiers,
													 ReturnTypeName,
													 ReturnNullable,
													 _name,
													 null,
													 _parameters,
													 existingComment,
													 detailedSignature,
													 language,
													 AttributeMap);

			JavaScriptFunctionRule rule = GetConfiguration().JavaScriptFunctionRules.FindMatchingRule(args);
			if (rule == null)
				throw new ApplicationException("No default rule for javascript function found.");

			string documentation = XmlDocBuilder.BuildForJavaScriptFunction(rule, args);

			return documentation;
		}

		public override string InsertComment(bool update)
		{
			string documentation = BuildComment();
			if (null == documentation)
				return null;

			DocCommentInserter.InsertDocComment(namespaceName, language, member, documentation, existingComment,
												currentFileContent, commentStart, isXml, update);

			return documentation;
		}

		/// <summary>
		/// Inserts the fixed template without building a comment or consulting any rule.
		/// </summary>
		public override string InsertTemplate(bool update)
		{
			string documentation = CodeCommentBase.Template;

			DocCommentInserter.InsertDocComment(namespaceName, language, member, documentation, existingComment,
												currentFileContent, commentStart, isXml, update);

			return documentation;
		}

		public override void WriteCommentTo(TextSelection selection)
		{
			if (member is IScriptFunction)
			{
				CommentWriter.SetActivePoint(selection, false);
			}
		}

		#endregion
	}
}
