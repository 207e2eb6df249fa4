// Stand-in for mshtml.HTMLDocument (the Internet Explorer HTML document, a Windows COM library no registry serves):
// the page of the browser stand-in, holding the markup written into it.
namespace mshtml
{
    using System.Text;

    public class HTMLDocument : IHTMLDocument2
    {
        private readonly StringBuilder markup = new StringBuilder();

        public string fgColor { get; set; }

        public string bgColor { get; set; }

        public void write(params object[] psarray)
        {
            foreach (object part in psarray)
            {
                markup.Append(part);
            }
        }

        /// <summary>The markup written so far.</summary>
        public override string ToString()
        {
            return markup.ToString();
        }
    }
}
