using DevExpress.XtraPivotGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for e.PivotGrid, the grid the cell belongs to.
	/// </summary>
	internal static class SingletonHolder1363
	{
		public static PivotGridControl Invoke(PivotCellEventArgs e)
		{
			return e.PivotGrid;
		}
	}
}
