using TalreLio.LorvoLor;
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Schema;

namespace TalreLio.GhostDoc
{
	/// <summary>
	/// Base for the arguments handed to documentation rules; holds the parsed existing and
	/// inherited doc comments and answers tag-text queries against them.
	/// </summary>
	public abstract class RuleArgs
	{
		#region Fields (8)

		private RuleConfiguration m_objConfiguration;
		private XmlDocument m_xmlExistingDocumentation;
		private XmlDocument m_xmlInheritedDocumentation;
		/// <summary>
		/// Read by ExtractTagText: for TypeScript, tag text keeps its whitespace instead of being
		/// collapsed.
		/// </summary>
		protected internal CodeLanguage m_eCodeLanguage;

		#endregion Fields 

		#region Methods (20)

		// Private Methods (4) 

		/// <summary>Extracts the inner Xml text for the given tag from the specified Xml document.</summary>
		/// <param name="xmlDocument">Xml document to extract from.</param>
		/// <param name="tagName">Name of tag.</param>
		/// <param name="attributeName">Name of attribute.</param>
		/// <param name="attributeValue">Value of attribute.</param>
		/// <returns>Extracted text.</returns>
		private string ExtractTagText(XmlDocument xmlDocument, string tagName, string attributeName,
			string attributeValue)
		{
			// No parsed document (empty, whitespace-only or failed to load) yields null rather
			// than an empty string.
			if (xmlDocument == null)
			{
				return null;
			}
			string strTag;
			if (attributeName != null)
			{
				// Builds an XPath predicate such as param[@name = 'value']; the value is inserted
				// between single quotes as given.
				strTag =
					string.Format(CultureInfo.InvariantCulture, "{0}[@{1} = '{2}']", tagName, attributeName, attributeValue);
			}
			else
			{
				strTag = tagName;
			}
			// SelectSingleNode takes the first match only, so a repeated tag returns just its
			// first occurrence.
			XmlElement xmlTag = xmlDocument.DocumentElement.SelectSingleNode(strTag) as XmlElement;
			if (xmlTag == null)
			{
				return null;
			}
			string strRawXml = xmlTag.InnerXml;
			string strXml = strRawXml;
			XmlNodeList xmlSubTags = xmlTag.SelectNodes("para");
			// When the tag holds exactly one para and nothing but whitespace around it, the para
			// wrapper is dropped and only its content is returned; with two or more paras the
			// markup is kept as is.
			if (xmlSubTags.Count == 1)
			{
				XmlElement xmlSubTag = (XmlElement) xmlSubTags[0];
				string strSubTag = xmlSubTag.OuterXml;
				// The para is located by its serialized text inside the parent's InnerXml; if that
				// text is not found, the raw inner Xml is kept.
				int iSubTagIndex = strRawXml.IndexOf(strSubTag);
				if (iSubTagIndex != -1)
				{
					string strPrefix = TextHelper.RemoveExcessWhitespace(strRawXml.Substring(0, iSubTagIndex));
					string strPostfix = TextHelper.RemoveExcessWhitespace(strRawXml.Substring(iSubTagIndex + strSubTag.Length));
					if (strPrefix.Length == 0 && strPostfix.Length == 0)
					{
						strXml = m_eCodeLanguage == CodeLanguage.TypeScript ? xmlSubTag.InnerXml : TextHelper.RemoveExcessWhitespace(xmlSubTag.InnerXml);
                    }
				}
			}
			return m_eCodeLanguage == CodeLanguage.TypeScript ? strXml : TextHelper.RemoveExcessWhitespace(strXml);
        }

		/// <summary>Extracts the inner Xml text for the given tag from the specified Xml document.</summary>
		/// <param name="xmlDocument">Xml document to extract from.</param>
		/// <param name="tagName">Name of tag.</param>
		/// <param name="attributeName">Name of attribute.</param>
		/// <param name="attributeValue">Value of attribute.</param>
		/// <param name="index">The index.</param>
		/// <returns>Extracted text.</returns>
		private string ExtractTagText(XmlDocument xmlDocument, string tagName, string attributeName,
			string attributeValue, int index)
		{
			if (xmlDocument == null)
			{
				return null;
			}
			string strTag;
			if (attributeName != null)
			{
				strTag =
					string.Format(CultureInfo.InvariantCulture, "{0}[@{1} = '{2}']", tagName, attributeName, attributeValue);
			}
			else
			{
				strTag = tagName;
			}
			// Picks the index-th of the tags that match, so repeated tags with the same attribute
			// value, such as two exception tags for one type, can be read one by one.
			XmlNodeList xmlTags = xmlDocument.DocumentElement.SelectNodes(strTag);
			// An index at or past the match count returns null instead of throwing; for example, 2
			// matches and index 2 gives null.
			if (xmlTags == null || xmlTags.Count == 0 || xmlTags.Count <= index)
			{
				return null;
			}
			XmlElement xmlTag = xmlTags[index] as XmlElement;
			if (xmlTag == null)
			{
				return null;
			}
			string strRawXml = xmlTag.InnerXml;
			string strXml = strRawXml;
			XmlNodeList xmlSubTags = xmlTag.SelectNodes("para");
			if (xmlSubTags.Count == 1)
			{
				XmlElement xmlSubTag = (XmlElement) xmlSubTags[0];
				string strSubTag = xmlSubTag.OuterXml;
				int iSubTagIndex = strRawXml.IndexOf(strSubTag);
				if (iSubTagIndex != -1)
				{
					string strPrefix = TextHelper.RemoveExcessWhitespace(strRawXml.Substring(0, iSubTagIndex));
					string strPostfix = TextHelper.RemoveExcessWhitespace(strRawXml.Substring(iSubTagIndex + strSubTag.Length));
					if (strPrefix.Length == 0 && strPostfix.Length == 0)
					{
                        strXml = m_eCodeLanguage == CodeLanguage.TypeScript ? xmlSubTag.InnerXml : TextHelper.RemoveExcessWhitespace(xmlSubTag.InnerXml);
                    }
				}
			}
			return m_eCodeLanguage == CodeLanguage.TypeScript ? strXml : TextHelper.RemoveExcessWhitespace(strXml);
        }

		/// <summary>
		/// Parses Xml.
		/// </summary>
		/// <param name="xml">Xml to parse.</param>
		/// <returns>
		/// Returns a newly created <see cref="XmlDocument"/> object if
		/// the Xml documentation was parsed successfully; otherwise returns null.
		/// </returns>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Security",
			"CA2100:ReviewSqlQueriesForSecurityVulnerabilities",
			Justification = "False positive, no Sql.")]
		public static XmlDocument LoadDocComment(string xml, DocCommentSource source)
		{
			// Null or empty input means no documentation and returns null, not an empty document.
			if (xml == null || xml.Length == 0)
			{
				return null;
			}
			XmlDocument xmldoc = new XmlDocument();
			// With no resolver, external entities and DTDs in comment text are not fetched while
			// parsing.
			xmldoc.XmlResolver = null;
			// Whitespace is preserved so that a body consisting only of whitespace can be seen as
			// a single XmlWhitespace node below.
			xmldoc.PreserveWhitespace = true;
			try
			{
				if(!String.IsNullOrEmpty(xml))
				{
					// Removes a template placeholder line, from the marker text up to the end of
					// that line, before parsing. A marker at position 0 is left in place because
					// the test is greater than zero.
					int todoIndex = xml.IndexOf("TODO Edit XML Comment Template for $(CodeElementName)".Replace("$(CodeElementName)", string.Empty));
					if(todoIndex > 0)
					{
                        // Without a line break after the marker, everything from the marker to the
                        // end of the text is dropped.
                        int tsmartIndex = xml.IndexOf(Environment.NewLine, todoIndex + 1);
					    if (tsmartIndex < 0)
					        tsmartIndex = xml.Length;
					    string xml2 = xml.Substring(0, todoIndex);
					    if(tsmartIndex < xml.Length)
					    {
                            xml2 += xml.Substring(tsmartIndex);
					    }
					    xml = xml2;
					}
				}
                xmldoc.LoadXml(xml);
            }
            catch (Exception ex)
			{
                // The text logged and passed on is the one after the placeholder was removed, not
                // the caller's original.
                TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogHandler("Invalid XML: " + xml);
				throw new DocCommentFormatException(ex, xml, source);
			}
			// A root with no children, or only whitespace, counts as no documentation and returns
			// null.
			if (xmldoc.DocumentElement.ChildNodes.Count == 0)
			{
				return null;
			}
			if (xmldoc.DocumentElement.ChildNodes.Count == 1 && xmldoc.DocumentElement.ChildNodes[0] is XmlWhitespace)
			{
				return null;
			}
			XmlNode objNode = xmldoc.DocumentElement.SelectSingleNode("//autogeneratedoc");
			if (objNode != null)
			{
				objNode.ParentNode.RemoveChild(objNode);
			}
			return xmldoc;
		}

		/// <summary>
		/// Gets the inner Xml of the given tag from the inherited documentation.
		/// </summary>
		/// <remarks>Clients should consider storing only the Xml from the tag itself,
		/// instead of keeping the whole Xml documentation in memory.</remarks>
		/// <param name="tagName">Name of tag to extract.</param>
		/// <returns>Text from given tag.</returns>
		public string GetInheritedTagText(string tagName)
		{
			return ExtractTagText(m_xmlInheritedDocumentation, tagName, null, null);
		}

		/// <summary>
		/// Gets the inner Xml of the given tag from the inherited documentation.
		/// </summary>
		/// <remarks>Clients should consider storing only the Xml from the tag itself,
		/// instead of keeping the whole Xml documentation in memory.</remarks>
		/// <param name="tagName">Name of tag to extract.</param>
		/// <param name="attributeName">Name of attribute to extract.</param>
		/// <param name="attributeValue">Value of attribute to extract.</param>
		/// <returns>Text from given tag.</returns>
		protected string GetInheritedTagText(string tagName, string attributeName, string attributeValue)
		{
			return ExtractTagText(m_xmlInheritedDocumentation, tagName, attributeName, attributeValue);
		}

		/// <summary>
		/// Gets the inner Xml of the given tag from the existing documentation.
		/// </summary>
		/// <remarks>Clients should consider storing only the Xml from the tag itself,
		/// instead of keeping the whole Xml documentation in memory.</remarks>
		/// <param name="tagName">Name of tag to extract.</param>
		/// <returns>Text from given tag.</returns>
		public string GetExistingTagText(string tagName)
		{
			return ExtractTagText(m_xmlExistingDocumentation, tagName, null, null);
		}

		/// <summary>
		/// Gets the inner Xml of the given tag from the existing documentation.
		/// </summary>
		/// <remarks>Clients should consider storing only the Xml from the tag itself,
		/// instead of keeping the whole Xml documentation in memory.</remarks>
		/// <param name="tagName">Name of tag to extract.</param>
		/// <param name="attributeName">Name of attribute to extract.</param>
		/// <param name="attributeValue">Value of attribute to extract.</param>
		/// <returns>Text from given tag.</returns>
		protected string GetExistingTagText(string tagName, string attributeName, string attributeValue)
		{
			return ExtractTagText(m_xmlExistingDocumentation, tagName, attributeName, attributeValue);
		}

		/// <summary>
		/// Gets the inner Xml of the given tag from the existing documentation.
		/// </summary>
		/// <remarks>Clients should consider storing only the Xml from the tag itself,
		/// instead of keeping the whole Xml documentation in memory.</remarks>
		/// <param name="tagName">Name of tag to extract.</param>
		/// <param name="attributeName">Name of attribute to extract.</param>
		/// <param name="attributeValue">Value of attribute to extract.</param>
		/// <param name="index">The index.</param>
		/// <returns>Text from given tag.</returns>
		protected string GetExistingTagText(string tagName, string attributeName, string attributeValue, int index)
		{
			return ExtractTagText(m_xmlExistingDocumentation, tagName, attributeName, attributeValue, index);
		}

		/// <summary>
		/// Gets the inner Xml of the given tag from the existing documentation.
		/// </summary>
		/// <remarks>Clients should consider storing only the Xml from the tag itself,
		/// instead of keeping the whole Xml documentation in memory.</remarks>
		/// <param name="tagName">Name of tag to extract.</param>
		/// <param name="attributeName">Name of attribute to extract.</param>
		/// <returns>Text from given tag.</returns>
		protected string[] GetExistingTags(string tagName, string attributeName)
		{
			// Collects the cref attribute of every matching tag; tags whose cref is missing or
			// empty are skipped.
			Collection<string> objTagTexts = new Collection<string>();
			if (m_xmlExistingDocumentation == null)
			{
				return null;
			}
			string strTag;
			if (attributeName != null)
			{
				// Here the predicate only requires that the attribute exists, for example
				// exception[@cref]; its value is not tested.
				strTag = string.Format(CultureInfo.InvariantCulture, "{0}[@{1}]", tagName, attributeName);
			}
			else
			{
				strTag = tagName;
			}
			XmlNodeList xmlTags = m_xmlExistingDocumentation.DocumentElement.SelectNodes(strTag);
			if (xmlTags == null)
			{
				return null;
			}
			foreach (XmlNode xmlTag in xmlTags)
			{
				XmlElement objTag = xmlTag as XmlElement;
				if (objTag != null)
				{
					string strName = objTag.GetAttribute("cref");
					if (strName != null && strName.Length > 0)
					{
						objTagTexts.Add(TextHelper.RemoveExcessWhitespace(strName));
					}
				}
			}
			string[] arrTagTexts = new string[objTagTexts.Count];
			objTagTexts.CopyTo(arrTagTexts, 0);
			return arrTagTexts;
		}

		#endregion Methods 

		#region Constructors (2)

		/// <summary>
		/// Parse failures are caught and logged, so a bad comment leaves that document null instead
		/// of failing construction.
		/// </summary>
		protected RuleArgs(RuleConfiguration configuration, string existingDocumentationXml,
			string inheritedDocumentationXml)
		{
			m_objConfiguration = configuration;
			try
			{
				m_xmlExistingDocumentation = LoadDocComment(existingDocumentationXml, DocCommentSource.Existing);

				if(m_xmlExistingDocumentation != null)
                {
                    // Every exclude element is stripped from the existing documentation so that
                    // rules never see or reproduce it.
                    XmlNodeList excludeTags = m_xmlExistingDocumentation.SelectNodes("//exclude");
                    if (excludeTags != null)
                    {
                        foreach (XmlNode excludeTag in excludeTags)
                        {
                            if (excludeTag.ParentNode != null)
                            {
                                excludeTag.ParentNode.RemoveChild(excludeTag);
                            }
                        }
                    }
                }
			}
			catch (Exception ex)
			{
				Logging.WriteError("RuleArgs ctor: ", ex);
			}
			try
			{
				// Parsed in its own try block so a failure in the existing documentation does not
				// stop the inherited one from loading.
				m_xmlInheritedDocumentation = LoadDocComment(inheritedDocumentationXml, DocCommentSource.Inherited);
			}
			catch (Exception ex)
			{
				Logging.WriteError("RuleArgs ctor2: ", ex);
			}
		}

		#endregion Constructors 

		#region Properties (7)

		private bool m_bEncloseInDocTag = true;
		public bool EncloseInDocTag
		{
			get { return m_bEncloseInDocTag; }
		}

		/// <summary>
		/// Gets configuration.
		/// </summary>
		public RuleConfiguration Configuration
		{
			get { return m_objConfiguration; }
		}

		/// <summary>
		/// Gets the existing documentation Xml.
		/// </summary>
		public XmlDocument ExistingDocumentation
		{
			get { return m_xmlExistingDocumentation; }
		}

		/// <summary>
		/// Gets the inherited documentation, stating the Xml from which
		/// this documentation element should try to inherit.
		/// </summary>
		public XmlDocument InheritedDocumentation
		{
			get { return m_xmlInheritedDocumentation; }
		}

		internal CodeLanguage GetCodeLanguage()
		{
			return m_eCodeLanguage;
		}

		#endregion Properties 

	}
}
