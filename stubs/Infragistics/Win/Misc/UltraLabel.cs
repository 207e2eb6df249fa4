// Stand-in for Infragistics.Win.Misc.UltraLabel (Infragistics NetAdvantage, not served by any registry): a Label that shows its Appearance.
namespace Infragistics.Win.Misc
{
    using System.Windows.Forms;
    using Infragistics.Win;
    using Appearance = Infragistics.Win.Appearance;

    public class UltraLabel : Label
    {
        private Appearance appearance = new Appearance();

        public Appearance Appearance
        {
            get { return this.appearance; }
            set { this.appearance = value ?? new Appearance(); this.Invalidate(); }
        }

        public string StyleSetName { get; set; }

        public bool UseAppStyling { get; set; } = true;

        public bool WrapText { get; set; } = true;

        protected override void OnPaint(PaintEventArgs e)
        {
            this.appearance.ApplyTo(this);
            base.OnPaint(e);
        }
    }
}
