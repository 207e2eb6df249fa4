// Stand-in for Infragistics.Win.Misc.UltraPanel (Infragistics NetAdvantage, not served by any registry):
// the panel's appearance (recorded).
namespace Infragistics.Win.Misc
{
    using Infragistics.Win;

    public partial class UltraPanel
    {
        private readonly Appearance appearance = new Appearance();

        public Appearance Appearance
        {
            get { return this.appearance; }
        }
    }
}
