// Stand-in for Infragistics.Win.UltraWinTabControl.SelectedTabChangingEventArgs (Infragistics NetAdvantage, not served by any registry): the tab about to be selected; Cancel keeps the current one.
namespace Infragistics.Win.UltraWinTabControl
{
    using System.ComponentModel;

    public class SelectedTabChangingEventArgs : CancelEventArgs
    {
        public SelectedTabChangingEventArgs(UltraTab tab)
        {
            this.Tab = tab;
        }

        public UltraTab Tab { get; private set; }
    }
}
