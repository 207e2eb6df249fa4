// Stand-in for mshtml.HTMLSelectionObjectClass (the Internet Explorer HTML document, a Windows COM library no registry
// serves): the page's selection. The stand-in page is not edited in place, so nothing is ever selected.
namespace mshtml
{
    public class HTMLSelectionObjectClass : IHTMLSelectionObject
    {
        public string type
        {
            get { return "None"; }
        }

        /// <summary>No range: nothing is selected.</summary>
        public object createRange()
        {
            return null;
        }

        public void empty()
        {
        }
    }
}
