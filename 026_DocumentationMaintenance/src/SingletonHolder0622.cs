using System.Xml;
using System.Xml.XPath;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for document.CreateNavigator().
    /// </summary>
    internal static class SingletonHolder0622
    {
        public static XPathNavigator CreateNavigator(XmlDocument document)
        {
            return document.CreateNavigator();
        }
    }
}
