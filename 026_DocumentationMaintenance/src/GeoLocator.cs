using System.Xml;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for new XmlDocument().
    /// </summary>
    internal static class GeoLocator
    {
        public static XmlDocument CreateDocument()
        {
            return new XmlDocument();
        }
    }
}
