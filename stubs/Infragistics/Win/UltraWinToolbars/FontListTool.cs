// Stand-in for Infragistics.Win.UltraWinToolbars.FontListTool (Infragistics NetAdvantage, not served by any registry): a on a toolbar.
namespace Infragistics.Win.UltraWinToolbars
{
    public class FontListTool : ToolBase
    {
        public FontListTool(string key)
            : base(key)
        {
        }
    }
}
