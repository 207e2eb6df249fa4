using TalreLio.GhostDoc;
using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.LorvoLor
{
	/// <summary>
	/// Provides context information about namespaces.
	/// </summary>
	public class NamespaceRuleArgs : RuleArgs
	{
		/// <summary>
		/// Context for namespaces; there is no inherited documentation, so an empty string is
		/// passed to the base.
		/// </summary>
		private string _namespaceName;
		private string p_strExistingSummaryTagText;
		private string lazy_strExistingAuthorTagText;
		private string lazy_strExistingRemarksTagText;

		/// <summary>
		/// Gets the name of the namespace.
		/// </summary>
		public string NamespaceName
		{
			get { return _namespaceName; }
		}

		/// <summary>
		/// Gets the code language.
		/// </summary>
		public CodeLanguage CodeLanguage
		{
			get { return m_eCodeLanguage; }
		}

		/// <summary>
		/// Gets the existing summary xml tag's text.
		/// </summary>
		public string ExistingSummaryTagText
		{
			get
			{
				// Null means "not read yet"; a missing tag is cached as an empty string, so each
				// tag is read at most once.
				if ( p_strExistingSummaryTagText == null )
				{
					p_strExistingSummaryTagText = GetExistingTagText("summary");
					if ( p_strExistingSummaryTagText == null )
					{
						p_strExistingSummaryTagText = string.Empty;
					}
				}
				
				return p_strExistingSummaryTagText;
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
		/// An empty inherited-documentation string is passed because a namespace inherits nothing.
		/// </summary>
		public NamespaceRuleArgs(RuleConfiguration configuration, string namespaceName, string existingDocumentationXml, CodeLanguage codeLanguage) : base(configuration, existingDocumentationXml, string.Empty)
		{
			_namespaceName = namespaceName;
			m_eCodeLanguage = codeLanguage;
		}
	}
}
