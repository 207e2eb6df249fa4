using System.Xml;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for parent.AppendChild(child).
    /// </summary>
    internal static class ClipboardHistoryKeeper
    {
        public static XmlNode AppendChild(XmlNode parent, XmlNode child)
        {
            return parent.AppendChild(child);
        }
    }
}
