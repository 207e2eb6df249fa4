// Stand-in for Infragistics.Win.UltraWinGrid.RowLayoutColumnInfo (Infragistics NetAdvantage, not served by any registry): a column's cell and label sizes in a
// row layout.
namespace Infragistics.Win.UltraWinGrid
{
    using System.Drawing;

    public class RowLayoutColumnInfo
    {
        public Size MinimumCellSize { get; set; }

        public Size PreferredCellSize { get; set; }

        public Size MinimumLabelSize { get; set; }

        public Size PreferredLabelSize { get; set; }
    }
}
