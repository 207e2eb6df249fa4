// Stand-in for mshtml.HTMLDivElementClass (the Internet Explorer HTML document, a Windows COM library no registry serves):
// a div (block) element.
namespace mshtml
{
    public class HTMLDivElementClass : HTMLGenericElementClass
    {
        public HTMLDivElementClass()
            : base("div")
        {
        }
    }
}
