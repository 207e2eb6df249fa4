using System.Xml;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for writer.WriteFullEndElement().
    /// </summary>
    internal static class HarborGauge
    {
        public static void WriteFullEndElement(XmlWriter writer)
        {
            writer.WriteFullEndElement();
        }
    }
}
