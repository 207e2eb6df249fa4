using System.Xml;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for writer.WriteProcessingInstruction(name, text).
    /// </summary>
    internal static class Holder101
    {
        public static void WriteProcessingInstruction(XmlWriter writer, string name, string text)
        {
            writer.WriteProcessingInstruction(name, text);
        }
    }
}
