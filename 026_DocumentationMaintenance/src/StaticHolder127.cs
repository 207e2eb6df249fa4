using System.Xml;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for writer.WriteStartElement(prefix, localName, namespaceUri).
    /// </summary>
    internal static class StaticHolder127
    {
        public static void WriteStartElement(XmlWriter writer, string prefix, string localName, string namespaceUri)
        {
            writer.WriteStartElement(prefix, localName, namespaceUri);
        }
    }
}
