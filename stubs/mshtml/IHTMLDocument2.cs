// Stand-in for mshtml.IHTMLDocument2 (the Internet Explorer HTML document interface, a Windows COM library no registry serves):
// only what the callers use, writing markup into the document.
namespace mshtml
{
    public interface IHTMLDocument2
    {
        void write(params object[] psarray);

        /// <summary>The page's text colour (an HTML colour).</summary>
        string fgColor { get; set; }

        /// <summary>The page's background colour (an HTML colour).</summary>
        string bgColor { get; set; }

        /// <summary>The window of the page.</summary>
        object parentWindow { get; }
    }
}
