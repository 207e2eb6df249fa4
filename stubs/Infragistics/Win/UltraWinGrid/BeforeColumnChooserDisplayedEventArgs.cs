// Stand-in for Infragistics.Win.UltraWinGrid.BeforeColumnChooserDisplayedEventArgs (Infragistics NetAdvantage, not served by any registry): the column chooser about to show; the handler may cancel.
namespace Infragistics.Win.UltraWinGrid
{
    using System.ComponentModel;

    public class BeforeColumnChooserDisplayedEventArgs : CancelEventArgs
    {
        public BeforeColumnChooserDisplayedEventArgs()
        {
        }
    }
}
