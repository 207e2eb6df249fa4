using System.Xml;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for reader.Name.
    /// </summary>
    internal static class NodeNameReader
    {
        public static string GetName(XmlReader reader)
        {
            return reader.Name;
        }
    }
}
