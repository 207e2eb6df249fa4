using System.Xml;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for writer.WriteCData(text).
    /// </summary>
    internal static class InstanceHolder1113
    {
        public static void WriteCData(XmlWriter writer, string text)
        {
            writer.WriteCData(text);
        }
    }
}
