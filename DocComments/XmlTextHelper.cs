/*
 * Writes text into XML nodes. SetNodeText appends a child element holding the text and moves
 * trailing line breaks into a following code element. SetAttributeValue sets an attribute,
 * creating it first when it is missing.
 */
using System.Text.RegularExpressions;
using System.Xml;

namespace DocComments
{
	internal static class XmlTextHelper
	{
		internal static void SetNodeText(XmlNode node, string name, string text)
		{
			XmlNode xmlElement = node.OwnerDocument.CreateElement(name);
			if (xmlElement == null)
			{
				return;
			}
			bool loneReturn = false;
			if ((name == "code") && text.Contains("\r"))
			{
				text = " \r";
				loneReturn = true;
			}
			XmlNode newChild = node.AppendChild(xmlElement);
			// For example, with "abc\r\n" the match Index is 2, so text becomes "abc". The
			// recursive call then adds a code element whose "\r\n" turns into " \r". Text made
			// only of line breaks never matches and is kept whole.
			Match match = loneReturn ? Match.Empty : XmlTextHelper.trailingNewLinesRegex.Match(text);
			if (match.Success)
			{
				text = text.Substring(0, match.Index + 1);
			}
			XmlNode xmlElement2 = node.OwnerDocument.CreateTextNode(string.Concat(text));
			if (xmlElement2 == null)
			{
				return;
			}
			XmlNode xmlNode = xmlElement.AppendChild(xmlElement2);
			if (match.Success)
			{
				XmlTextHelper.SetNodeText(node, "code", match.Groups[1].Value);
			}
		}

		internal static void SetAttributeValue(XmlNode node, string name, string value)
		{
			XmlAttribute xmlAttribute = node.Attributes[name];
			if (xmlAttribute == null)
			{
				xmlAttribute = node.OwnerDocument.CreateAttribute(null, name, null);
				node.Attributes.Append(xmlAttribute);
			}
			xmlAttribute.Value = value;
		}

		private static Regex trailingNewLinesRegex = new Regex("[^\r\n]([\r\n]+$)");
	}
}
