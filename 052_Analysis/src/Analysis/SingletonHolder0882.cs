using DevExpress.XtraPivotGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for grid.BestFit(field).
	/// </summary>
	internal static class SingletonHolder0882
	{
		public static void Call(PivotGridControl grid, PivotGridField field)
		{
			grid.BestFit(field);
		}
	}
}
