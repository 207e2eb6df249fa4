using System.Xml;

namespace DocComments
{
    /// <summary>
    /// Stands for document.CreateAttribute(prefix, localName, namespaceURI).
    /// </summary>
    internal static class SingletonHolder0532
    {
        public static XmlAttribute Invoke(XmlDocument document, string prefix, string localName, string namespaceURI)
        {
            return document.CreateAttribute(prefix, localName, namespaceURI);
        }
    }
}
