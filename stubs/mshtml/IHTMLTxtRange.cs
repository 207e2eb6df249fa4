// Stand-in for mshtml.IHTMLTxtRange (the Internet Explorer HTML document, a Windows COM library no registry serves):
// a range of the page's text, with only the members the callers use.
namespace mshtml
{
    public interface IHTMLTxtRange
    {
        string text { get; set; }

        string htmlText { get; }

        IHTMLElement parentElement();

        void pasteHTML(string html);

        void moveToElementText(IHTMLElement element);

        void select();

        void collapse(bool Start);

        bool queryCommandSupported(string cmdID);

        bool queryCommandEnabled(string cmdID);

        bool execCommand(string cmdID, bool showUI, object value);
    }
}
