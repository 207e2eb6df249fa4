using System.Text.RegularExpressions;
using System.Xml;

namespace DocComments
{
	internal static class XmlTextHelper
	{
		/// <summary>
		/// Writes text under the node found by name, splitting off any run of trailing newlines and
		/// passing it on in a second, recursive call.
		/// </summary>
		internal static void SetNodeText(XmlNode node, string name, string text)
		{
			XmlNode xmlElement = SharedHolder050.Invoke(SingletonHolder059.Invoke(node), name);
			if (xmlElement == null)
			{
				// When the lookup yields null, nothing is written.
				return;
			}
			bool loneReturn = false;
			if (ConfigHolder013.Call(name, "code") && InstanceHolder0092.Call(text, "\r"))
			{
				text = " \r";
				loneReturn = true;
			}
			XmlNode newChild = SharedHolder059.Invoke(node, xmlElement);
			Match match = loneReturn ? Match.Empty : InstanceHolder1083.Invoke(XmlTextHelper.trailingNewLinesRegex, text);
			if (SharedHolder100.Invoke(match))
			{
				text = ConfigHolder008.Invoke(text, 0, InstanceHolder0243.Invoke(match) + 1);
			}
			XmlNode xmlElement2 = Summit.Invoke(SingletonHolder059.Invoke(node), SingletonHolder057.Call(text));
			if (xmlElement2 == null)
			{
				return;
			}
			XmlNode xmlNode = SharedHolder059.Invoke(xmlElement, xmlElement2);
			if (SharedHolder100.Invoke(match))
			{
				XmlTextHelper.SetNodeText(node, "code", InstanceHolder1235.Invoke(InstanceHolder1162.Invoke(Holder014.Invoke(match), 1)));
			}
		}

		internal static void SetAttributeValue(XmlNode node, string name, string value)
		{
			XmlAttribute xmlAttribute = InstanceHolder0273.Invoke(SharedHolder131.Invoke(node), name);
			// A missing attribute is created and attached first, so the value is always set on an
			// attribute that belongs to the node.
			if (xmlAttribute == null)
			{
				xmlAttribute = SingletonHolder0532.Invoke(SingletonHolder059.Invoke(node), null, name, null);
				InstanceHolder0173.Invoke(SharedHolder131.Invoke(node), xmlAttribute);
			}
			Fennel.Invoke(xmlAttribute, value);
		}

		/// <summary>
		/// Group 1 captures the CR/LF run ending the text, only if another character precedes it.
		/// For "a\r\n" it captures "\r\n"; text made only of newlines does not match.
		/// </summary>
		private static Regex trailingNewLinesRegex = SelfInstanceHolder19.Call("[^\r\n]([\r\n]+$)");
	}
}
