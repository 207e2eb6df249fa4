// Stand-in for mshtml.IHTMLDocument3 (the Internet Explorer HTML document, a Windows COM library no registry serves):
// looking elements up in the page.
namespace mshtml
{
    public interface IHTMLDocument3
    {
        IHTMLElement getElementById(string v);

        IHTMLElementCollection getElementsByTagName(string v);
    }
}
