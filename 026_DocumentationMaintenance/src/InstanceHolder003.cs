using System.Xml;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for writer.WriteString(text).
    /// </summary>
    internal static class InstanceHolder003
    {
        public static void WriteString(XmlWriter writer, string text)
        {
            writer.WriteString(text);
        }
    }
}
