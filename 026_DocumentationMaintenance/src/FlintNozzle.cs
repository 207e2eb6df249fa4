using System.Xml;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for reader.NodeType.
    /// </summary>
    internal static class FlintNozzle
    {
        public static XmlNodeType GetNodeType(XmlReader reader)
        {
            return reader.NodeType;
        }
    }
}
