// Stand-in for mshtml.HTMLTableClass (the Internet Explorer HTML document, a Windows COM library no registry serves):
// a table, its bodies and its rows.
namespace mshtml
{
    public class HTMLTableClass : HTMLGenericElementClass
    {
        public HTMLTableClass()
            : base("table")
        {
        }

        /// <summary>The table's bodies, an <see cref="IHTMLElementCollection"/>.</summary>
        public object tBodies
        {
            get { return children; }
        }

        /// <summary>The table's rows, an <see cref="IHTMLElementCollection"/>.</summary>
        public object rows
        {
            get { return children; }
        }
    }
}
