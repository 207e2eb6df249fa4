using System.Xml;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for document.CreateNode(type, name, namespaceUri).
    /// </summary>
    internal static class Holder0272
    {
        public static XmlNode CreateNode(XmlDocument document, XmlNodeType type, string name, string namespaceUri)
        {
            return document.CreateNode(type, name, namespaceUri);
        }
    }
}
