using System.Xml;

namespace DocComments
{
    /// <summary>
    /// Stands for node.OwnerDocument.
    /// </summary>
    internal static class SingletonHolder059
    {
        public static XmlDocument Invoke(XmlNode node)
        {
            return node.OwnerDocument;
        }
    }
}
