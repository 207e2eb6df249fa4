using System.Xml;

namespace DocComments
{
    /// <summary>
    /// Stands for attribute.Value = value.
    /// </summary>
    internal static class Fennel
    {
        public static void Invoke(XmlAttribute attribute, string value)
        {
            attribute.Value = value;
        }
    }
}
