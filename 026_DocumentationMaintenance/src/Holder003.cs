using System.Xml;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for reader.Value.
    /// </summary>
    internal static class Holder003
    {
        public static string GetValue(XmlReader reader)
        {
            return reader.Value;
        }
    }
}
