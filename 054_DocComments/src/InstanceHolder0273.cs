using System.Xml;

namespace DocComments
{
    /// <summary>
    /// Stands for attributes[name].
    /// </summary>
    internal static class InstanceHolder0273
    {
        public static XmlAttribute Invoke(XmlAttributeCollection attributes, string name)
        {
            return attributes[name];
        }
    }
}
