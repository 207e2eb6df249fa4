using System.Xml;

namespace DocComments
{
    /// <summary>
    /// Stands for parent.AppendChild(child).
    /// </summary>
    internal static class SharedHolder059
    {
        public static XmlNode Invoke(XmlNode parent, XmlNode child)
        {
            return parent.AppendChild(child);
        }
    }
}
