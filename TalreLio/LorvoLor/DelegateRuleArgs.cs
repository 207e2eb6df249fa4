/*
 * Carries rule context for a delegate declaration: TypeRuleArgs holds the name, modifiers and type
 * parameters, while this class adds the return type name and the parameter list. The existing
 * returns and param tag texts are read from the existing documentation, with missing tags reported
 * as empty strings.
 */
using TalreLio.GhostDoc;
using System;
using System.ComponentModel;
using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.LorvoLor
{
	public class DelegateRuleArgs : TypeRuleArgs
	{
		
		private TypeName m_objReturnTypeName;
		/// <summary>
		/// Null means not yet looked up; after the first read it holds the tag text or an empty
		/// string, so the lookup runs only once.
		/// </summary>
		private string p_strExistingReturnsTagText;
		private ParameterRuleArgsList m_lstParameters;
		/// <summary>
		/// Gets a collection containing information about the parameters of the method.
		/// </summary>
		[Discoverable]
		[Description("Information about the parameters of the method.")]
		public ParameterRuleArgsList Parameters
		{
			get { return m_lstParameters; }
		}
		
		/// <summary>
		/// Gets the name of the return type.
		/// </summary>
		[Discoverable]
		[Description("The name of the return type in multiple variations.")]
		public TypeName ReturnTypeName
		{
			get { return m_objReturnTypeName; }
		}
		
		public string ExistingReturnsTagText
		{
			get
			{
				if (p_strExistingReturnsTagText == null)
				{
					p_strExistingReturnsTagText = GetExistingTagText("returns");
					if (p_strExistingReturnsTagText == null)
					{
						p_strExistingReturnsTagText = string.Empty;
					}
				}
				
				return p_strExistingReturnsTagText;
			}
		}
		
		/// <summary>
		/// Looks up the param tag by the indexed parameter's name, e.g. index 0 for a parameter
		/// named sender finds the param tag with name="sender".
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
		
		public DelegateRuleArgs(RuleConfiguration configuration, int delegateModifiersValue, string returnTypeName, bool isReturnTypeNullable, string delegateName, string[] typeParameterNames, ParameterRuleArgs[] parameters, string existingDocumentationXml, CodeLanguage codeLanguage) : base(configuration, ((MemberModifiers)Enum.Parse(typeof(MemberModifiers), delegateModifiersValue.ToString())), delegateName, typeParameterNames, existingDocumentationXml, codeLanguage)
		{
			// The delegate's type parameter names are handed to the return type name as well.
			m_objReturnTypeName = new TypeName(configuration, returnTypeName, isReturnTypeNullable, typeParameterNames, codeLanguage);
			this.m_lstParameters = new ParameterRuleArgsList(configuration, parameters);
		}
	}
}
