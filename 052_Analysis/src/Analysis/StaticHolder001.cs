using DevExpress.XtraPivotGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for options.ShowRowTotals = value.
	/// </summary>
	internal static class StaticHolder001
	{
		public static void Invoke(PivotGridOptionsView options, bool value)
		{
			options.ShowRowTotals = value;
		}
	}
}
