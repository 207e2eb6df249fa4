// Stand-in for mshtml.HTMLHtmlElementClass (the Internet Explorer HTML document, a Windows COM library no registry serves):
// the root element of the page, with its scroll position.
namespace mshtml
{
    public class HTMLHtmlElementClass : HTMLGenericElementClass
    {
        public HTMLHtmlElementClass()
            : base("html")
        {
        }

        public int scrollTop { get; set; }
    }
}
