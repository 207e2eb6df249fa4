// Stand-in for DevComponents.DotNetBar.LabelX (DotNetBar, not served by any registry): a Label whose text is simple markup (<b>, <p>, <a href>);
// it shows the text without the tags and raises MarkupLinkClick with the first link when clicked.
namespace DevComponents.DotNetBar
{
    using System;
    using System.Drawing;
    using System.Text.RegularExpressions;
    using System.Windows.Forms;

    public class LabelX : Label
    {
        private static readonly Regex Link = new Regex("<a\\s+href\\s*=\\s*\"([^\"]*)\"[^>]*>(.*?)</a>", RegexOptions.IgnoreCase | RegexOptions.Singleline);

        private static readonly Regex Tag = new Regex("<[^>]+>");

        public event MarkupLinkClickEventHandler MarkupLinkClick;

        public ElementStyle BackgroundStyle { get; } = new ElementStyle();

        public bool WordWrap { get; set; }

        public StringAlignment TextAlignment { get; set; }

        public StringAlignment TextLineAlignment { get; set; } = StringAlignment.Center;

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            Match link = Link.Match(this.Text ?? string.Empty);
            if (link.Success && this.MarkupLinkClick != null)
            {
                this.MarkupLinkClick(this, new MarkupLinkClickEventArgs(Tag.Replace(link.Groups[2].Value, string.Empty), link.Groups[1].Value));
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            string shown = Tag.Replace((this.Text ?? string.Empty).Replace("</p>", Environment.NewLine), string.Empty).Trim();
            using (StringFormat format = new StringFormat { Alignment = this.TextAlignment, LineAlignment = this.TextLineAlignment })
            using (Brush brush = new SolidBrush(this.ForeColor))
            {
                if (!this.WordWrap)
                {
                    format.FormatFlags |= StringFormatFlags.NoWrap;
                }

                e.Graphics.DrawString(shown, this.Font, brush, this.ClientRectangle, format);
            }
        }
    }
}
