// Stand-in for Infragistics.Win.FontData (Infragistics NetAdvantage, not served by any registry): the font settings of an Appearance.
namespace Infragistics.Win
{
    using System.Drawing;

    public class FontData
    {
        public DefaultableBoolean Bold { get; set; }

        public DefaultableBoolean Strikeout { get; set; }

        public DefaultableBoolean Underline { get; set; }

        public string Name { get; set; }

        public float SizeInPoints { get; set; }

        /// <summary>The font <paramref name="baseFont"/> takes with these settings.</summary>
        public Font ApplyTo(Font baseFont)
        {
            FontStyle style = baseFont.Style;
            style = Set(style, FontStyle.Bold, this.Bold);
            style = Set(style, FontStyle.Strikeout, this.Strikeout);
            style = Set(style, FontStyle.Underline, this.Underline);
            return new Font(string.IsNullOrEmpty(this.Name) ? baseFont.FontFamily.Name : this.Name, this.SizeInPoints > 0 ? this.SizeInPoints : baseFont.SizeInPoints, style);
        }

        private static FontStyle Set(FontStyle style, FontStyle bit, DefaultableBoolean value)
        {
            return value == DefaultableBoolean.True ? style | bit : value == DefaultableBoolean.False ? style & ~bit : style;
        }
    }
}
