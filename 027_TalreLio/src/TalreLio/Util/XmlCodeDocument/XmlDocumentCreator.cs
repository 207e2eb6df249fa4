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
	}
}
