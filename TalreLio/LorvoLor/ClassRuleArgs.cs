/*
 * Carries rule context for a class, passing everything to TypeRuleArgs unchanged except the
 * modifiers.
 */
using TalreLio.GhostDoc;
using System;
using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.LorvoLor
{
	public class ClassRuleArgs : TypeRuleArgs
	{
		/// <summary>
		/// The integer is parsed from its decimal string, so 4 becomes (MemberModifiers)4.
		/// </summary>
		public ClassRuleArgs(RuleConfiguration configuration, int classModifiersValue, string className, string[] typeParameterNames, string existingDocumentationXml, CodeLanguage codeLanguage) : base(configuration, (MemberModifiers)Enum.Parse(typeof(MemberModifiers), classModifiersValue.ToString()), className, typeParameterNames, existingDocumentationXml, codeLanguage)
		{
		}
	}
}
