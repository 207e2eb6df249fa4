/*
 * Builds the rule context for an interface by passing everything to TypeRuleArgs, after turning
 * the modifier int into MemberModifiers.
 */
using TalreLio.GhostDoc;
using System;
using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.LorvoLor
{
	/// <summary>
	/// Context for rules that document an interface.
	/// </summary>
	public class InterfaceRuleArgs : TypeRuleArgs
	{
		/// <summary>
		/// Enum.Parse reads the int's decimal text, so combined flag values parse too.
		/// </summary>
		public InterfaceRuleArgs(RuleConfiguration configuration, int interfaceModifiersValue, string interfaceName, string[] typeParameterNames, string existingDocumentationXml, CodeLanguage codeLanguage) : base(configuration, (MemberModifiers)Enum.Parse(typeof(MemberModifiers), interfaceModifiersValue.ToString()), interfaceName, typeParameterNames, existingDocumentationXml, codeLanguage)
		{
		}
	}
}
