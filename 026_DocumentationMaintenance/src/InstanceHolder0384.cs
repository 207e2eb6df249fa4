using System.Xml;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for document.LoadXml(xml).
    /// </summary>
    internal static class InstanceHolder0384
    {
        public static void LoadXml(XmlDocument document, string xml)
        {
            document.LoadXml(xml);
        }
    }
}
