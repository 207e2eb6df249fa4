// Stand-in for mshtml.HTMLDocument (the Internet Explorer HTML document, a Windows COM library no registry serves):
// the page of the browser stand-in, holding the markup written into it and a tree of elements under its root
// (the markup is not parsed into it). No editing engine runs: no command is supported, nothing is selected.
namespace mshtml
{
    using System;
    using System.Collections;
    using System.Text;

    public class HTMLDocument : IHTMLDocument2, IHTMLDocument3
    {
        private readonly StringBuilder markup = new StringBuilder();
        private readonly HTMLHtmlElementClass root = new HTMLHtmlElementClass();
        private readonly HTMLWindow2Class window = new HTMLWindow2Class();
        private readonly HTMLSelectionObjectClass currentSelection = new HTMLSelectionObjectClass();

        public string fgColor { get; set; }

        public string bgColor { get; set; }

        /// <summary>The root (html) element.</summary>
        public HTMLHtmlElementClass documentElement
        {
            get { return root; }
        }

        public object parentWindow
        {
            get { return window; }
        }

        public IHTMLSelectionObject selection
        {
            get { return currentSelection; }
        }

        public void write(params object[] psarray)
        {
            foreach (object part in psarray)
            {
                markup.Append(part);
            }
        }

        public IHTMLElement getElementById(string v)
        {
            foreach (IHTMLElement element in Descendants(root))
            {
                if (string.Equals(element.id, v, StringComparison.OrdinalIgnoreCase))
                {
                    return element;
                }
            }

            return null;
        }

        public IHTMLElementCollection getElementsByTagName(string v)
        {
            HTMLElementCollection found = new HTMLElementCollection();
            foreach (IHTMLElement element in Descendants(root))
            {
                if (string.Equals(element.tagName, v, StringComparison.OrdinalIgnoreCase))
                {
                    found.Add(element);
                }
            }

            return found;
        }

        public bool queryCommandSupported(string cmdID)
        {
            return false;
        }

        public bool queryCommandEnabled(string cmdID)
        {
            return false;
        }

        public bool queryCommandState(string cmdID)
        {
            return false;
        }

        /// <summary>DBNull: the command has no value here.</summary>
        public object queryCommandValue(string cmdID)
        {
            return DBNull.Value;
        }

        public bool execCommand(string cmdID, bool showUI, object value)
        {
            return false;
        }

        /// <summary>The markup written so far.</summary>
        public override string ToString()
        {
            return markup.ToString();
        }

        private static IEnumerable Descendants(IHTMLElement element)
        {
            yield return element;
            foreach (IHTMLElement child in (IHTMLElementCollection)element.children)
            {
                foreach (IHTMLElement descendant in Descendants(child))
                {
                    yield return descendant;
                }
            }
        }
    }
}
