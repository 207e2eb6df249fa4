using System;
using System.Xml;

namespace TalreLio.CodeItRight.Sdk.Xml
{
	/// <summary>
	/// An XML document whose elements and attributes keep the line and column they were read
	/// from (LineInfoElement, LineInfoAttribute).
	/// </summary>
	public class LineInfoDocument : XmlDocument
	{
		private IXmlLineInfo _lineInfo;

		public override void Load(XmlReader reader)
		{
			_lineInfo = reader as IXmlLineInfo;
			try
			{
				base.Load(reader);
			}
			finally
			{
				_lineInfo = null;
			}
		}

		public override XmlElement CreateElement(string prefix, string localName, string namespaceURI)
		{
			LineInfoElement element = new LineInfoElement(prefix, localName, namespaceURI, this);
			if (_lineInfo != null)
			{
				element.LineNumber = _lineInfo.LineNumber;
				element.LinePosition = _lineInfo.LinePosition;
			}
			return element;
		}

		public override XmlAttribute CreateAttribute(string prefix, string localName, string namespaceURI)
		{
			LineInfoAttribute attribute = new LineInfoAttribute(prefix, localName, namespaceURI, this);
			if (_lineInfo != null)
			{
				attribute.LineNumber = _lineInfo.LineNumber;
				attribute.LinePosition = _lineInfo.LinePosition;
			}
			return attribute;
		}
	}
}
