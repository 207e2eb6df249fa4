// Stand-in for Infragistics.Win.UltraWinEditors.UltraCheckEditor (Infragistics NetAdvantage, not served by any registry): a CheckBox that shows its Appearance.
namespace Infragistics.Win.UltraWinEditors
{
    using System.Windows.Forms;
    using Appearance = Infragistics.Win.Appearance;

    public class UltraCheckEditor : CheckBox
    {
        private Appearance appearance = new Appearance();

        public new Appearance Appearance
        {
            get { return this.appearance; }
            set { this.appearance = value ?? new Appearance(); this.Invalidate(); }
        }

        protected override void OnPaint(PaintEventArgs pevent)
        {
            this.appearance.ApplyTo(this);
            base.OnPaint(pevent);
        }
    }
}
