using System.Xml;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for element.InnerXml = xml.
    /// </summary>
    internal static class RestoreJournalReader
    {
        public static void Assign(XmlElement element, string xml)
        {
            element.InnerXml = xml;
        }
    }
}
