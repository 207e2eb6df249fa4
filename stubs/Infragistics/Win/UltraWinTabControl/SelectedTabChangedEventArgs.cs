// Stand-in for Infragistics.Win.UltraWinTabControl.SelectedTabChangedEventArgs (Infragistics NetAdvantage, not served by any registry): the tab now selected and the one before.
namespace Infragistics.Win.UltraWinTabControl
{
    using System;

    public class SelectedTabChangedEventArgs : EventArgs
    {
        public SelectedTabChangedEventArgs(UltraTab previousSelectedTab, UltraTab tab)
        {
            this.PreviousSelectedTab = previousSelectedTab;
            this.Tab = tab;
        }

        public UltraTab PreviousSelectedTab { get; private set; }

        public UltraTab Tab { get; private set; }
    }
}
