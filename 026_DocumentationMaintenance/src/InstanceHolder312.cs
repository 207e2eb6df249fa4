using System.Xml;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for element.InnerText = text.
    /// </summary>
    internal static class InstanceHolder312
    {
        public static void SetInnerText(XmlElement element, string text)
        {
            element.InnerText = text;
        }

        public static void Assign(XmlElement element, string text)
        {
            element.InnerText = text;
        }
    }
}
