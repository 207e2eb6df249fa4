// Stand-in for mshtml.IHTMLElement (the Internet Explorer HTML document, a Windows COM library no registry serves):
// an element of the page, with only the members the callers use.
namespace mshtml
{
    public interface IHTMLElement
    {
        string id { get; set; }

        string className { get; set; }

        string tagName { get; }

        string title { get; set; }

        string innerText { get; set; }

        string innerHTML { get; set; }

        IHTMLElement parentElement { get; }

        /// <summary>The element's children, an <see cref="IHTMLElementCollection"/>.</summary>
        object children { get; }

        /// <summary>The attribute's value, or null when the element has none.</summary>
        object getAttribute(string strAttributeName, int lFlags);

        void setAttribute(string strAttributeName, object AttributeValue, int lFlags);

        void scrollIntoView(object varargStart);
    }
}
