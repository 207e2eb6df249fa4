using System.Xml;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for document.CreateElement(name).
    /// </summary>
    internal static class SelfHolder125
    {
        public static XmlElement CreateElement(XmlDocument document, string name)
        {
            return document.CreateElement(name);
        }
    }
}
