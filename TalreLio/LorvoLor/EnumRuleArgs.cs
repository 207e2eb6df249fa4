/*
 * Carries rule context for an enum, parsing the integer modifiers and passing null type
 * parameters, which TypeParameterNameList turns into an empty list.
 */
using TalreLio.GhostDoc;
using System;
using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.LorvoLor
{
	public class EnumRuleArgs : TypeRuleArgs
	{
		public EnumRuleArgs(RuleConfiguration configuration, int enumModifiersValue, string enumName, string existingDocumentationXml, CodeLanguage codeLanguage) : base(configuration, (MemberModifiers)Enum.Parse(typeof(MemberModifiers), enumModifiersValue.ToString()), enumName, null, existingDocumentationXml, codeLanguage)
		{
		}
	}
}
