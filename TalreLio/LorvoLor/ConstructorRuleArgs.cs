/*
 * Carries rule context for a constructor: MemberRuleArgs keeps the declaring type, modifiers,
 * existing and inherited documentation and exceptions, and this class adds the parameter list. The
 * two lookup methods map a parameter index to its name and fetch the matching param tag text from
 * the existing or the inherited documentation.
 */
using TalreLio.GhostDoc;
using System;
using System.ComponentModel;
using System.Collections.Generic;
using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.LorvoLor
{
	public class ConstructorRuleArgs : MemberRuleArgs
	{
		
		/// <summary>
		/// Built once in the constructor from the configuration and the parameter array, and never
		/// replaced.
		/// </summary>
		private ParameterRuleArgsList m_lstParameters;
		/// <summary>
		/// Gets a collection containing information about the parameters of the constructor.
		/// </summary>
		[Discoverable]
		[Description("Information about the parameters of the constructor.")]
		public ParameterRuleArgsList Parameters
		{
			get
			{
				return m_lstParameters;
			}
		}
		/// <summary>
		/// Finds the param tag whose name attribute equals the indexed parameter's name; a missing
		/// tag yields an empty string, not null.
		/// </summary>
		public string GetExistingParamTagText(int index)
		{
			ParameterRuleArgs objParameter = Parameters[index];
			
			string strExistingParamTagText = GetExistingTagText("param", "name", objParameter.Name.Name);
			if (strExistingParamTagText == null)
			{
				strExistingParamTagText = string.Empty;
			}
			
			return strExistingParamTagText;
		}
		
		/// <summary>
		/// Same lookup against the inherited documentation, again turning null into an empty
		/// string.
		/// </summary>
		public string GetInheritedParamTagText(int index)
		{
			ParameterRuleArgs objParameter = Parameters[index];
			
			string strInheritedParamTagText = GetInheritedTagText("param", "name", objParameter.Name.Name);
			if (strInheritedParamTagText == null)
			{
				strInheritedParamTagText = string.Empty;
			}
			
			return strInheritedParamTagText;
		}
		
		public ConstructorRuleArgs(RuleConfiguration configuration, string declaringTypeKind, string declaringTypeName, string[] declaringTypeTypeParameters, int memberModifiersValue, ParameterRuleArgs[] parameters, string existingDocumentationXml, string inheritedDocumentationXml, CodeLanguage codeLanguage, Dictionary<string, ICollection<string>> exceptions) : base(configuration, declaringTypeKind, declaringTypeName, declaringTypeTypeParameters, ((MemberModifiers)Enum.Parse(typeof(MemberModifiers), memberModifiersValue.ToString())), existingDocumentationXml, inheritedDocumentationXml, codeLanguage, exceptions)
		{
			this.m_lstParameters = new ParameterRuleArgsList(configuration, parameters);
		}
	}
}
