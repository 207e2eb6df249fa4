// Stand-in for Infragistics.Win.UltraWinTabControl.UltraTabControl (Infragistics NetAdvantage, not served by any registry), the rest:
// the designer's batch initialisation (nothing to defer: the pages show as the tabs are added).
namespace Infragistics.Win.UltraWinTabControl
{
    using System.ComponentModel;

    public partial class UltraTabControl : ISupportInitialize
    {
        void ISupportInitialize.BeginInit()
        {
        }

        void ISupportInitialize.EndInit()
        {
        }
    }
}
