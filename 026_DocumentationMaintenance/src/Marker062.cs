using System.Xml;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for reader.Prefix.
    /// </summary>
    internal static class Marker062
    {
        public static string GetPrefix(XmlReader reader)
        {
            return reader.Prefix;
        }
    }
}
