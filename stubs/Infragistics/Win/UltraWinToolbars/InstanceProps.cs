// Stand-in for Infragistics.Win.UltraWinToolbars.InstanceProps (Infragistics NetAdvantage, not served by any registry): the settings of one tool on one toolbar.
namespace Infragistics.Win.UltraWinToolbars
{
    public class InstanceProps
    {
        public bool IsFirstInGroup { get; set; }

        public int Width { get; set; }

        public ToolDisplayStyle DisplayStyle { get; set; }
    }
}
