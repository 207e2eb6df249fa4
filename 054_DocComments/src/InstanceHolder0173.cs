using System.Xml;

namespace DocComments
{
    /// <summary>
    /// Stands for attributes.Append(attribute).
    /// </summary>
    internal static class InstanceHolder0173
    {
        public static XmlAttribute Invoke(XmlAttributeCollection attributes, XmlAttribute attribute)
        {
            return attributes.Append(attribute);
        }
    }
}
