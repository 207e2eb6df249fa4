using System.Xml;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for reader.GetAttribute(name).
    /// </summary>
    internal static class Holder030
    {
        public static string GetAttribute(XmlReader reader, string name)
        {
            return reader.GetAttribute(name);
        }
    }
}
