// Stand-in for mshtml.HTMLAnchorElementClass (an anchor element of the Internet Explorer HTML document, a Windows COM
// library no registry serves): the link's address, target and text.
namespace mshtml
{
    public class HTMLAnchorElementClass : HTMLGenericElementClass
    {
        public HTMLAnchorElementClass()
            : base("a")
        {
        }

        public string href { get; set; }

        public string target { get; set; }
    }
}
