// Stand-in for Infragistics.Win.UltraWinToolbars.PopupMenuTool (Infragistics NetAdvantage, not served by any registry), the rest:
// the look of the menu's own tools and of its drop-down arrow.
namespace Infragistics.Win.UltraWinToolbars
{
    public partial class PopupMenuTool
    {
        public ToolbarSettings Settings { get; } = new ToolbarSettings();

        public DropDownArrowStyle DropDownArrowStyle { get; set; }
    }
}
