using System.Xml;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for node.SelectSingleNode(xpath).
    /// </summary>
    internal static class InstanceHolder82
    {
        public static XmlNode SelectSingleNode(XmlNode node, string xpath)
        {
            return node.SelectSingleNode(xpath);
        }
    }
}
