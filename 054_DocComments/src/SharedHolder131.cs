using System.Xml;

namespace DocComments
{
    /// <summary>
    /// Stands for node.Attributes.
    /// </summary>
    internal static class SharedHolder131
    {
        public static XmlAttributeCollection Invoke(XmlNode node)
        {
            return node.Attributes;
        }
    }
}
