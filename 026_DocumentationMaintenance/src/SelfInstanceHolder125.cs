using System.Xml;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for writer.WriteWhitespace(ws).
    /// </summary>
    internal static class SelfInstanceHolder125
    {
        public static void WriteWhitespace(XmlWriter writer, string ws)
        {
            writer.WriteWhitespace(ws);
        }
    }
}
