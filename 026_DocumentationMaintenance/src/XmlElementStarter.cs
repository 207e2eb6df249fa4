using System.Xml;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for writer.WriteStartElement(localName).
    /// </summary>
    internal static class XmlElementStarter
    {
        public static void Start(XmlWriter writer, string localName)
        {
            writer.WriteStartElement(localName);
        }

        public static void WriteStart(XmlWriter writer, string localName)
        {
            writer.WriteStartElement(localName);
        }
    }
}
