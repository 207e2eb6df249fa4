using System.Xml;

namespace CodeParsing
{
    /// <summary>
    /// Stands for the plain calls its callers make on an XmlWriter.
    /// </summary>
    internal static class VS2005XmlHelper
    {
        public static void WriteXmlAttribute(XmlWriter writer, string name, string value)
        {
            writer.WriteAttributeString(name, value);
        }

        public static void WriteXmlStartElement(XmlWriter writer, string name)
        {
            writer.WriteStartElement(name);
        }

        public static void WriteXmlEndElement(XmlWriter writer)
        {
            writer.WriteEndElement();
        }
    }
}
