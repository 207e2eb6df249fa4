// Stand-in for DevComponents.DotNetBar.SuperTooltipInfo (DotNetBar, not served by any registry): the header, body and
// footer texts of a rich tooltip and how it is laid out.
namespace DevComponents.DotNetBar
{
    using System.Drawing;

    public partial class SuperTooltipInfo
    {
        public string HeaderText { get; set; }

        public string BodyText { get; set; }

        public string FooterText { get; set; }

        public bool HeaderVisible { get; set; } = true;

        public bool FooterVisible { get; set; } = true;

        public bool HasFooterSeparator { get; set; }

        public Size CustomSize { get; set; }

        public Size FixedTooltipSize { get; set; }

        /// <summary>The text shown: the visible header, the body and the visible footer, a line each.</summary>
        public override string ToString()
        {
            string text = BodyText ?? string.Empty;
            if (HeaderVisible && !string.IsNullOrEmpty(HeaderText))
            {
                text = HeaderText + "\n" + text;
            }
            if (FooterVisible && !string.IsNullOrEmpty(FooterText))
            {
                text = text + "\n" + FooterText;
            }
            return text;
        }
    }
}
