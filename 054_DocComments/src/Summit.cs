using System.Xml;

namespace DocComments
{
    /// <summary>
    /// Stands for document.CreateTextNode(text).
    /// </summary>
    internal static class Summit
    {
        public static XmlText Invoke(XmlDocument document, string text)
        {
            return document.CreateTextNode(text);
        }
    }
}
