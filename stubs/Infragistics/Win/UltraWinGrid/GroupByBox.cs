// Stand-in for Infragistics.Win.UltraWinGrid.GroupByBox (Infragistics NetAdvantage, not served by any registry): the area above the grid that shows the group-by columns.
namespace Infragistics.Win.UltraWinGrid
{
    public class GroupByBox
    {
        public bool Hidden { get; set; }

        public UIElementBorderStyle BorderStyle { get; set; }

        public UIElementBorderStyle ButtonBorderStyle { get; set; }

        public UIElementBorderStyle BandLabelBorderStyle { get; set; }

        public Appearance Appearance { get; set; } = new Appearance();

        public Appearance PromptAppearance { get; set; } = new Appearance();

        public Appearance BandLabelAppearance { get; set; } = new Appearance();

        public ShowBandLabels ShowBandLabels { get; set; }
    }
}
