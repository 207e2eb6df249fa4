/*
 * Builds the rule context for a struct. All state lives in TypeRuleArgs, so
 * inherited-documentation lookups on it throw NotSupportedException.
 */
using TalreLio.GhostDoc;
using System;
using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.LorvoLor
{
	/// <summary>
	/// Context for rules that document a struct.
	/// </summary>
	public class StructRuleArgs : TypeRuleArgs
	{
		/// <summary>
		/// Null type parameter names become an empty TypeParameterNameList.
		/// </summary>
		public StructRuleArgs(RuleConfiguration configuration, int structModifiersValue, string structName, string[] typeParameterNames, string existingDocumentationXml, CodeLanguage codeLanguage) : base(configuration, (MemberModifiers)Enum.Parse(typeof(MemberModifiers), structModifiersValue.ToString()), structName, typeParameterNames, existingDocumentationXml, codeLanguage)
		{
		}
	}
}
