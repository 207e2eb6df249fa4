// Stand-in for mshtml.IHTMLDocument2 (the Internet Explorer HTML document interface, a Windows COM library no registry serves):
// only what the callers use, writing markup into the document.
namespace mshtml
{
    public interface IHTMLDocument2
    {
        void write(params object[] psarray);
    }
}
