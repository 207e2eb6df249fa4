using DevExpress.XtraPivotGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for the cells themselves, read as PivotGridCells.
	/// </summary>
	internal static class CellSourceHolder
	{
		public static PivotGridCells Invoke(PivotGridCells cells)
		{
			return cells;
		}
	}
}
