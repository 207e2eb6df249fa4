using TalreLio.GhostDoc;
using System;
using System.Xml;
using System.ComponentModel;
using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.LorvoLor
{
	/// <summary>
	/// Provides context information about types.
	/// </summary>
	public class TypeRuleArgs : RuleArgs
	{
		private EnvironmentInfo m_objEnvironment;
		private MemberModifiers _typeModifiers;
		private TypeName m_objTypeName;
		private TypeParameterNameList m_lstTypeParameterNames;
		private string lazy_strExistingSummaryTagText;
		private string lazy_strExistingAuthorTagText;
		private string lazy_strExistingRemarksTagText;
		
		/// <summary>
		/// Types have no inherited documentation, so every inherited lookup throws
		/// NotSupportedException.
		/// </summary>
		protected string GetInheritedTagText(string tagName)
		{
			// nothing to inherit when documenting a type
			throw new NotSupportedException();
		}

		protected string GetInheritedTagText(string tagName, string attributeName, string attributeValue)
		{
			// nothing to inherit when documenting a type
			throw new NotSupportedException();
		}

		/// <summary>
		/// Gets the name of the type.
		/// </summary>
		[Discoverable]
		[Description("The name of the type in multiple variations.")]
		public TypeName TypeName
		{
			get
			{
				return m_objTypeName;
			}
		}

		/// <summary>
		/// Gets information about the environment, e.g. user name, computer name, date and time.
		/// </summary>
		[Discoverable]
		[Description("Information about the current environment, e.g. date, user name, etc.")]
		public EnvironmentInfo Environment
		{
			get
			{
				return m_objEnvironment;
			}
		}

		/// <summary>
		/// Gets the existing summary xml tag's text.
		/// </summary>
		public string ExistingSummaryTagText
		{
			get
			{
				// Null means "not read yet"; a missing tag is cached as an empty string, so the
				// tag is read only once.
				if ( lazy_strExistingSummaryTagText == null )
				{
					lazy_strExistingSummaryTagText = GetExistingTagText("summary");
					if ( lazy_strExistingSummaryTagText == null )
					{
						lazy_strExistingSummaryTagText = string.Empty;
					}
				}
				
				return lazy_strExistingSummaryTagText;
			}
		}

		/// <summary>
		/// Gets the existing author xml tag's text.
		/// </summary>
		public string ExistingAuthorTagText
		{
			get
			{
				if ( lazy_strExistingAuthorTagText == null )
				{
					lazy_strExistingAuthorTagText = GetExistingTagText("author");
					if ( lazy_strExistingAuthorTagText == null )
					{
						lazy_strExistingAuthorTagText = string.Empty;
					}
				}
				
				return lazy_strExistingAuthorTagText;
			}
		}

		/// <summary>
		/// Gets the existing remarks xml tag's text.
		/// </summary>
		public string ExistingRemarksTagText
		{
			get
			{
				if ( lazy_strExistingRemarksTagText == null )
				{
					lazy_strExistingRemarksTagText = GetExistingTagText("remarks");
					if ( lazy_strExistingRemarksTagText == null )
					{
						lazy_strExistingRemarksTagText = string.Empty;
					}
				}
				
				return lazy_strExistingRemarksTagText;
			}
		}

		/// <summary>
		/// Gets the existing type param tag's text.
		/// </summary>
		/// <param name="index">The index of the type param tag's text you want to fetch.</param>
		/// <returns>The type param text.</returns>
		public string GetExistingTypeParamTagText(int index)
		{
			// index must lie within TypeParameterNames, otherwise the list throws.
			string strExistingTypeParamTagText = GetExistingTagText("typeparam", "name", m_lstTypeParameterNames[ index ]);
			if ( strExistingTypeParamTagText == null )
			{
				strExistingTypeParamTagText = string.Empty;
			}
			
			return strExistingTypeParamTagText;
		}

		/// <summary>
		/// Gets the inherited documentation xml tag.
		/// </summary>
		public XmlDocument InheritedDocumentation
		{
			// Any rule that reads this on a type fails with NotSupportedException.
			get
			{
				// nothing to inherit when documenting a type
				throw new NotSupportedException();
			}
		}
		
		/// <summary>
		/// Gets the names of the type parameters.
		/// </summary>
		/// <value>A string collection containing the names of the type parameters.</value>
		public TypeParameterNameList TypeParameterNames
		{
			get { return m_lstTypeParameterNames; }
		}
		/// <summary>
		/// Returns the names of the type parameters.
		/// </summary>
		/// <value>A string containing the names of the type parameters.</value>
		public string[] TypeParameters
		{
			get
			{
				// Never null in practice, because the constructor always builds the list; no type
				// parameters give an empty array.
				if (m_lstTypeParameterNames != null)
				{
					int count = m_lstTypeParameterNames.Count;
					string[] ret = new string[count];
					for(int i=0; i<count; i++)
					{
						ret[i] = m_lstTypeParameterNames[i];
					}
					return ret;
				}
				return null;
			}
		}
		
		/// <summary>
		/// Gets the type's modifiers.
		/// </summary>
		/// <value>The type's modifiers.</value>
		public MemberModifiers Modifiers
		{
			get
			{
				return _typeModifiers;
			}
		}

		/// <summary>
		/// Gets the <see cref="CodeLanguage"/> of the current <see cref="Configuration"/> instance.
		/// </summary>
		/// <value>The code language.</value>
		public CodeLanguage CodeLanguage
		{
			get { return m_eCodeLanguage; }
		}

		/// <summary>
		/// An empty inherited-documentation string is passed because types inherit nothing.
		/// </summary>
		public TypeRuleArgs(RuleConfiguration configuration, MemberModifiers typeModifiers, string typeName, string[] typeParameterNames, string existingDocumentationXml, CodeLanguage codeLanguage) : base(configuration, existingDocumentationXml, "")
		{
			m_objEnvironment = new EnvironmentInfo();
			_typeModifiers = typeModifiers;
			// Type names are never marked nullable.
			m_objTypeName = new TypeName(configuration, typeName, false, codeLanguage);
			m_lstTypeParameterNames = new TypeParameterNameList(typeParameterNames);
			m_eCodeLanguage = codeLanguage;
		}

		/// <summary>
		/// Gets the existing see also xml tag's text.
		/// </summary>
		/// <param name="typeName">The fully qualified type name to get the tag for.</param>
		/// <returns>The existing see also tag's text.</returns>
		public string GetExistingSeeAlsoTagText(string typeName)
		{
			// Returns null when no seealso tag has that cref.
			return GetExistingTagText("seealso", "cref", typeName);
		}

		/// <summary>
		/// Gets all existing see also xml tags.
		/// </summary>
		/// <returns>An array containing all existing see also tags.</returns>
		public string[] GetExistingSeeAlsoTags()
		{
			return GetExistingTags("seealso", "cref");
		}
	}
}
