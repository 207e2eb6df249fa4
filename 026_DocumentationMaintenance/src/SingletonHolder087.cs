using System.Xml;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for writer.Formatting = formatting.
    /// </summary>
    internal static class SingletonHolder087
    {
        public static void SetFormatting(XmlTextWriter writer, Formatting formatting)
        {
            writer.Formatting = formatting;
        }
    }
}
