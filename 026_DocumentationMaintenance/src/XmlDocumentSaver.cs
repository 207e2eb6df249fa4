using System.Xml;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for document.Save(writer).
    /// </summary>
    internal static class XmlDocumentSaver
    {
        public static void Save(XmlDocument document, XmlWriter writer)
        {
            document.Save(writer);
        }
    }
}
