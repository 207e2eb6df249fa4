using DevExpress.XtraPivotGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for options.ShowColumnGrandTotals = value.
	/// </summary>
	internal static class InstanceHolder0242
	{
		public static void Invoke(PivotGridOptionsView options, bool value)
		{
			options.ShowColumnGrandTotals = value;
		}
	}
}
