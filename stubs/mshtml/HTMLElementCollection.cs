// Stand-in for an element list of mshtml (the Internet Explorer HTML document, a Windows COM library no registry serves):
// the collection the page's lookups and an element's children return.
namespace mshtml
{
    using System.Collections;
    using System.Collections.Generic;

    public class HTMLElementCollection : IHTMLElementCollection
    {
        private readonly List<IHTMLElement> elements = new List<IHTMLElement>();

        public int length
        {
            get { return elements.Count; }
        }

        public void Add(IHTMLElement element)
        {
            elements.Add(element);
        }

        public object item(object name, object index)
        {
            object position = index is int ? index : name;
            if (position is int && (int)position >= 0 && (int)position < elements.Count)
            {
                return elements[(int)position];
            }

            return null;
        }

        public IEnumerator GetEnumerator()
        {
            return elements.GetEnumerator();
        }
    }
}
