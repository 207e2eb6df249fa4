// Stand-in for Infragistics.Win.UltraWinToolbars.UltraToolbarsManager (Infragistics NetAdvantage, not served by any registry), the rest:
// the designer's batch initialisation (nothing to defer: the dock areas read the tools when they are created).
namespace Infragistics.Win.UltraWinToolbars
{
    using System.ComponentModel;

    public partial class UltraToolbarsManager : ISupportInitialize
    {
        void ISupportInitialize.BeginInit()
        {
        }

        void ISupportInitialize.EndInit()
        {
        }
    }
}
