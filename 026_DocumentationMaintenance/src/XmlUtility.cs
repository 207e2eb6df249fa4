using System.Xml;
using TalreLio.GhostDoc;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for RuleArgs.LoadDocComment(xml, source) and document.DocumentElement.InnerXml.
    /// </summary>
    internal static class XmlUtility
    {
        public static XmlDocument CreateXmlDocument(string xml, DocCommentSource source)
        {
            return RuleArgs.LoadDocComment(xml, source);
        }

        public static string GetCommentXml(XmlDocument document)
        {
            return document.DocumentElement.InnerXml;
        }
    }
}
