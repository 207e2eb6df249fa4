// Stand-in for mshtml.HTMLSpanElementClass (the Internet Explorer HTML document, a Windows COM library no registry serves):
// a span (inline) element.
namespace mshtml
{
    public class HTMLSpanElementClass : HTMLGenericElementClass
    {
        public HTMLSpanElementClass()
            : base("span")
        {
        }
    }
}
