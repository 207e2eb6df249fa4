// Stand-in for DevExpress.Utils.AppearanceObject (not served by any registry): the colours, font and text format a part of a control is painted with.
namespace DevExpress.Utils
{
    using System.Drawing;

    public class AppearanceObject
    {
        public AppearanceOptions Options { get; } = new AppearanceOptions();

        public Color ForeColor { get; set; } = SystemColors.WindowText;

        public Color BackColor { get; set; } = SystemColors.Window;

        public Color BackColor2 { get; set; }

        public Color BorderColor { get; set; } = SystemColors.ControlDark;

        public Font Font { get; set; }

        public Font GetFont()
        {
            return this.Font ?? System.Windows.Forms.Control.DefaultFont;
        }

        public Color GetForeColor()
        {
            return this.ForeColor;
        }

        public Color GetBackColor()
        {
            return this.BackColor;
        }

        public StringFormat GetStringFormat()
        {
            return new StringFormat { LineAlignment = StringAlignment.Center, Trimming = StringTrimming.EllipsisCharacter };
        }
    }
}
