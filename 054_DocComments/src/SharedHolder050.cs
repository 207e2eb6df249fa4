using System.Xml;

namespace DocComments
{
    /// <summary>
    /// Stands for document.CreateElement(name).
    /// </summary>
    internal static class SharedHolder050
    {
        public static XmlElement Invoke(XmlDocument document, string name)
        {
            return document.CreateElement(name);
        }
    }
}
