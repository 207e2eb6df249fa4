using System.Xml;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for reader.NamespaceURI.
    /// </summary>
    internal static class Holder140
    {
        public static string GetNamespaceUri(XmlReader reader)
        {
            return reader.NamespaceURI;
        }
    }
}
