using System;
using System.Xml;

namespace TalreLio.CodeItRight.Sdk.Xml
{
	/// <summary>
	/// An attribute of a LineInfoDocument, with the line and column of its name in the source.
	/// </summary>
	public class LineInfoAttribute : XmlAttribute
	{
		public LineInfoAttribute(string prefix, string localName, string namespaceURI, XmlDocument document)
			: base(prefix, localName, namespaceURI, document)
		{
		}

		public int LineNumber { get; set; }

		public int LinePosition { get; set; }
	}
}
