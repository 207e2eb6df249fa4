using DevExpress.XtraPivotGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for grid.RefreshData().
	/// </summary>
	internal static class SelfHolder039
	{
		public static void Call(PivotGridControl grid)
		{
			grid.RefreshData();
		}
	}
}
