namespace TalreLio.Util.XmlCodeDocument
{
	using System.Xml;

	/// <summary>
	/// Makes and fills the XML documents the documentation fixes edit.
	/// </summary>
	internal static class XmlDocumentCreator
	{
		public static XmlDocument GetXmlDocument()
		{
			return new XmlDocument();
		}

		public static void SetInnerXml(XmlDocument document, string xml)
		{
			document.InnerXml = xml;
		}

		public static XmlNode SelectSingleNode(XmlDocument document, string xpath)
		{
			return document.SelectSingleNode(xpath);
		}

		/// <summary>
		/// Takes the node, its tags and content, out of its parent.
		/// </summary>
		public static void RemoveOuterXml(XmlNode node)
		{
			node.ParentNode.RemoveChild(node);
		}

		public static string GetInnerXml(XmlDocument document)
		{
			return document.InnerXml;
		}
	}
}
