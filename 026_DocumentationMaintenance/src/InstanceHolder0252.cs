using System.Xml;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for XmlWriter.WriteAttributeString(localName, value).
    /// </summary>
    internal static class InstanceHolder0252
    {
        public static void WriteAttribute(XmlWriter writer, string localName, string value)
        {
            writer.WriteAttributeString(localName, value);
        }
    }
}
