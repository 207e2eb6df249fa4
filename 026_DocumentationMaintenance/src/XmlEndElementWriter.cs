using System.Xml;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for writer.WriteEndElement().
    /// </summary>
    internal static class XmlEndElementWriter
    {
        public static void WriteEnd(XmlWriter writer)
        {
            writer.WriteEndElement();
        }

        public static void WriteEndElement(XmlWriter writer)
        {
            writer.WriteEndElement();
        }
    }
}
