using DevExpress.XtraPivotGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for grid.Cells.
	/// </summary>
	internal static class CellViewHolder
	{
		public static PivotGridCells Invoke(PivotGridControl grid)
		{
			return grid.Cells;
		}
	}
}
