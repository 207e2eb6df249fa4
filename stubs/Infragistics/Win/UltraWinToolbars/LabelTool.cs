// Stand-in for Infragistics.Win.UltraWinToolbars.LabelTool (Infragistics NetAdvantage, not served by any registry): a on a toolbar.
namespace Infragistics.Win.UltraWinToolbars
{
    public class LabelTool : ToolBase
    {
        public LabelTool(string key)
            : base(key)
        {
        }
    }
}
