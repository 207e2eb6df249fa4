using System;
using System.Xml;

namespace TalreLio.CodeItRight.Sdk.Xml
{
	/// <summary>
	/// An element of a LineInfoDocument, with the line and column of its name in the source.
	/// </summary>
	public class LineInfoElement : XmlElement
	{
		public LineInfoElement(string prefix, string localName, string namespaceURI, XmlDocument document)
			: base(prefix, localName, namespaceURI, document)
		{
		}

		public int LineNumber { get; set; }

		public int LinePosition { get; set; }
	}
}
