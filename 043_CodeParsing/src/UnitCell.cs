using System.Xml;

namespace CodeParsing
{
    /// <summary>
    /// Stands for the plain call its callers make: starting an element.
    /// </summary>
    internal static class UnitCell
    {
        public static void WriteStart(XmlWriter writer, string localName)
        {
            writer.WriteStartElement(localName);
        }

        public static void WriteStartElement(XmlWriter writer, string localName)
        {
            writer.WriteStartElement(localName);
        }

        public static void Invoke(XmlWriter writer, string localName)
        {
            writer.WriteStartElement(localName);
        }
    }
}
