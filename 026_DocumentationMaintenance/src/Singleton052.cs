using System.Xml;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for node.InnerText.
    /// </summary>
    internal static class Singleton052
    {
        public static string GetInnerText(XmlNode node)
        {
            return node.InnerText;
        }
    }
}
