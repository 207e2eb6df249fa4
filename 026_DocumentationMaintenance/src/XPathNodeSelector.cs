using System.Xml.XPath;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for navigator.SelectSingleNode(xpath).
    /// </summary>
    internal static class XPathNodeSelector
    {
        public static XPathNavigator SelectSingleNode(XPathNavigator navigator, string xpath)
        {
            return navigator.SelectSingleNode(xpath);
        }
    }
}
