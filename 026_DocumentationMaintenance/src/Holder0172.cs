using System.Xml;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for writer.WriteDocType(name, pubid, sysid, subset).
    /// </summary>
    internal static class Holder0172
    {
        public static void WriteDocType(XmlWriter writer, string name, string pubid, string sysid, string subset)
        {
            writer.WriteDocType(name, pubid, sysid, subset);
        }
    }
}
