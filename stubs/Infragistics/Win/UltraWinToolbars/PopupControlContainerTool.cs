// Stand-in for Infragistics.Win.UltraWinToolbars.PopupControlContainerTool (Infragistics NetAdvantage, not served by any registry): a toolbar button dropping down a control.
namespace Infragistics.Win.UltraWinToolbars
{
    using System.Windows.Forms;

    public class PopupControlContainerTool : ToolBase
    {
        public PopupControlContainerTool(string key)
            : base(key)
        {
        }

        public Control Control { get; set; }

        public DropDownArrowStyle DropDownArrowStyle { get; set; }

        public bool AllowTearaway { get; set; }

        /// <summary>Closes the drop-down showing Control (the stand-in shows the tool as a plain button and never drops it down, so none is open).</summary>
        public void ClosePopup()
        {
        }
    }
}
