using System.Xml;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for reader.IsEmptyElement.
    /// </summary>
    internal static class EmptyElementCheck
    {
        public static bool IsEmptyElement(XmlReader reader)
        {
            return reader.IsEmptyElement;
        }
    }
}
