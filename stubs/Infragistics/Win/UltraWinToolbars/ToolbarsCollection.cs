// Stand-in for Infragistics.Win.UltraWinToolbars.ToolbarsCollection (Infragistics NetAdvantage, not served by any registry): the toolbars of a manager.
namespace Infragistics.Win.UltraWinToolbars
{
    using System.Collections.ObjectModel;

    public class ToolbarsCollection : Collection<UltraToolbar>
    {
        public void AddRange(UltraToolbar[] toolbars)
        {
            foreach (UltraToolbar toolbar in toolbars)
            {
                this.Add(toolbar);
            }
        }
    }
}
