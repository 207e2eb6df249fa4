using System.Xml;

namespace CodeParsing
{
    /// <summary>
    /// Stands for the plain call its callers make: ending an element.
    /// </summary>
    internal static class SingletonHolder043
    {
        public static void WriteEnd(XmlWriter writer)
        {
            writer.WriteEndElement();
        }

        public static void WriteEndElement(XmlWriter writer)
        {
            writer.WriteEndElement();
        }

        public static void Invoke(XmlWriter writer)
        {
            writer.WriteEndElement();
        }
    }
}
