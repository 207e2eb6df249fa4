// Stand-in for Infragistics.Win.UltraWinToolbars.PopupColorPickerTool (Infragistics NetAdvantage, not served by any registry): a toolbar button that picks a colour.
namespace Infragistics.Win.UltraWinToolbars
{
    using System.Drawing;

    public class PopupColorPickerTool : ToolBase
    {
        public PopupColorPickerTool(string key)
            : base(key)
        {
        }

        public Color SelectedColor { get; set; }
    }
}
