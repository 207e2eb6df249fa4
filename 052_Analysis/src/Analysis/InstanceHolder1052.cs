using DevExpress.XtraPivotGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for grid.DataSource = dataSource.
	/// </summary>
	internal static class InstanceHolder1052
	{
		public static void Apply(PivotGridControl grid, object dataSource)
		{
			grid.DataSource = dataSource;
		}
	}
}
