// Stand-in for mshtml.IHTMLSelectionObject (the Internet Explorer HTML document, a Windows COM library no registry serves):
// the page's selection.
namespace mshtml
{
    public interface IHTMLSelectionObject
    {
        /// <summary>"None", "Text" or "Control".</summary>
        string type { get; }

        /// <summary>A range over the selection, an <see cref="IHTMLTxtRange"/>.</summary>
        object createRange();

        void empty();
    }
}
