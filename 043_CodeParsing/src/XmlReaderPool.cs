using System.Xml;

namespace CodeParsing
{
    /// <summary>
    /// Stands for the plain call its callers make: writing an attribute.
    /// </summary>
    internal static class XmlReaderPool
    {
        public static void WriteAttribute(XmlWriter writer, string localName, string value)
        {
            writer.WriteAttributeString(localName, value);
        }

        public static void Invoke(XmlWriter writer, string localName, string value)
        {
            writer.WriteAttributeString(localName, value);
        }
    }
}
