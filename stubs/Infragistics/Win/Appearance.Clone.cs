// Stand-in for Infragistics.Win.Appearance (Infragistics NetAdvantage, not served by any registry), the rest: a copy of an appearance.
namespace Infragistics.Win
{
    public partial class Appearance
    {
        /// <summary>A new appearance with the same settings (and its own font settings).</summary>
        public object Clone()
        {
            Appearance copy = (Appearance)this.MemberwiseClone();
            copy.FontData = new FontData { Bold = this.FontData.Bold, Strikeout = this.FontData.Strikeout, Underline = this.FontData.Underline, Name = this.FontData.Name, SizeInPoints = this.FontData.SizeInPoints };
            return copy;
        }
    }
}
