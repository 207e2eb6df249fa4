// Stand-in for Infragistics.Win.UltraWinToolbars.ControlContainerTool (Infragistics NetAdvantage, not served by any registry): a control shown on a toolbar.
namespace Infragistics.Win.UltraWinToolbars
{
    using System.Windows.Forms;

    public class ControlContainerTool : ToolBase
    {
        public ControlContainerTool(string key)
            : base(key)
        {
        }

        public Control Control { get; set; }

        public string ControlName { get; set; }
    }
}
