// Stand-in for mshtml.HTMLTableRowClass (the Internet Explorer HTML document, a Windows COM library no registry serves):
// a table row and its cells.
namespace mshtml
{
    public class HTMLTableRowClass : HTMLGenericElementClass
    {
        public HTMLTableRowClass()
            : base("tr")
        {
        }

        /// <summary>The row's cells, an <see cref="IHTMLElementCollection"/>.</summary>
        public object cells
        {
            get { return children; }
        }
    }
}
