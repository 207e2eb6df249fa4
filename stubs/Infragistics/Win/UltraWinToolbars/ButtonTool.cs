// Stand-in for Infragistics.Win.UltraWinToolbars.ButtonTool (Infragistics NetAdvantage, not served by any registry): a on a toolbar.
namespace Infragistics.Win.UltraWinToolbars
{
    public class ButtonTool : ToolBase
    {
        public ButtonTool(string key)
            : base(key)
        {
        }
    }
}
