// Stand-in for mshtml.HTMLTableCellClass (the Internet Explorer HTML document, a Windows COM library no registry serves):
// a table cell.
namespace mshtml
{
    public class HTMLTableCellClass : HTMLGenericElementClass
    {
        public HTMLTableCellClass()
            : base("td")
        {
        }
    }
}
