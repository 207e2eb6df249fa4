using System.IO;
using System.Xml;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for new XmlTextWriter(writer).
    /// </summary>
    internal static class RuleInterpreter
    {
        public static XmlTextWriter CreateXmlWriter(TextWriter writer)
        {
            return new XmlTextWriter(writer);
        }
    }
}
