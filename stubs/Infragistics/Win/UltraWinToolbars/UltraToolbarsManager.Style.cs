// Stand-in for Infragistics.Win.UltraWinToolbars.UltraToolbarsManager (Infragistics NetAdvantage, not served by any registry):
// the name of the style library the toolbars take their look from (recorded; AppStyling reads no library).
namespace Infragistics.Win.UltraWinToolbars
{
    public partial class UltraToolbarsManager
    {
        public string StyleLibraryName { get; set; }
    }
}
