// Stand-in for mshtml.HTMLGenericElementClass (the Internet Explorer HTML document, a Windows COM library no registry serves):
// an element of the page holding its tag, attributes, text and children; the other element classes build on it.
namespace mshtml
{
    using System.Collections.Generic;

    public class HTMLGenericElementClass : IHTMLElement
    {
        private readonly Dictionary<string, object> attributes = new Dictionary<string, object>(System.StringComparer.OrdinalIgnoreCase);
        private readonly HTMLElementCollection childElements = new HTMLElementCollection();

        public HTMLGenericElementClass()
            : this("div")
        {
        }

        protected HTMLGenericElementClass(string tagName)
        {
            this.tagName = tagName.ToUpperInvariant();
        }

        public string id { get; set; }

        public string className { get; set; }

        public string tagName { get; private set; }

        public string title { get; set; }

        public string innerText { get; set; }

        public string innerHTML { get; set; }

        public IHTMLElement parentElement { get; private set; }

        public object children
        {
            get { return childElements; }
        }

        /// <summary>Adds <paramref name="child"/> as the last child of this element.</summary>
        public void appendChild(HTMLGenericElementClass child)
        {
            child.parentElement = this;
            childElements.Add(child);
        }

        public object getAttribute(string strAttributeName, int lFlags)
        {
            object value;
            return attributes.TryGetValue(strAttributeName, out value) ? value : null;
        }

        public void setAttribute(string strAttributeName, object AttributeValue, int lFlags)
        {
            attributes[strAttributeName] = AttributeValue;
        }

        public void scrollIntoView(object varargStart)
        {
        }

        public void focus()
        {
        }

        public void setActive()
        {
        }
    }
}
