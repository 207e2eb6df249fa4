using DevExpress.XtraPivotGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for cells.GetCellInfo(columnIndex, rowIndex), the row index given first.
	/// </summary>
	internal static class Quench
	{
		public static PivotCellEventArgs Invoke(PivotGridCells cells, int rowIndex, int columnIndex)
		{
			return cells.GetCellInfo(columnIndex, rowIndex);
		}
	}
}
