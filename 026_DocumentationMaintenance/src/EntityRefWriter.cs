using System.Xml;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for writer.WriteEntityRef(name).
    /// </summary>
    internal static class EntityRefWriter
    {
        public static void WriteEntityRef(XmlWriter writer, string name)
        {
            writer.WriteEntityRef(name);
        }
    }
}
