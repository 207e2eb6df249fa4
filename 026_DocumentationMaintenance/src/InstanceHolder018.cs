using System.Xml;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for reader.LocalName.
    /// </summary>
    internal static class InstanceHolder018
    {
        public static string GetLocalName(XmlReader reader)
        {
            return reader.LocalName;
        }
    }
}
