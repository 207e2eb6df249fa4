using System.Xml;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for writer.WriteComment(text).
    /// </summary>
    internal static class RedoStack
    {
        public static void WriteComment(XmlWriter writer, string text)
        {
            writer.WriteComment(text);
        }
    }
}
