// Stand-in for mshtml.HTMLWindow2Class (the Internet Explorer HTML document, a Windows COM library no registry serves):
// the window of the page, which scrolls it.
namespace mshtml
{
    public class HTMLWindow2Class
    {
        /// <summary>How far the page has been scrolled, in pixels.</summary>
        public int scrollX { get; private set; }

        public int scrollY { get; private set; }

        public void scrollBy(int x, int y)
        {
            scrollX += x;
            scrollY += y;
        }
    }
}
