using System.Xml;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for document.CreateXmlDeclaration(version, encoding, standalone).
    /// </summary>
    internal static class Holder027
    {
        public static XmlDeclaration CreateDeclaration(XmlDocument document, string version, string encoding, string standalone)
        {
            return document.CreateXmlDeclaration(version, encoding, standalone);
        }
    }
}
