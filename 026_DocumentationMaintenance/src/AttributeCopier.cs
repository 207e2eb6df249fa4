using System.Xml;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for writer.WriteAttributes(reader, defattr).
    /// </summary>
    internal static class AttributeCopier
    {
        public static void WriteAttributes(XmlWriter writer, XmlReader reader, bool defattr)
        {
            writer.WriteAttributes(reader, defattr);
        }
    }
}
