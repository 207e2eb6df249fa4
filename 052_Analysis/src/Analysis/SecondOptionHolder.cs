using DevExpress.XtraPivotGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for options.ShowRowGrandTotals = value.
	/// </summary>
	internal static class SecondOptionHolder
	{
		public static void Invoke(PivotGridOptionsView options, bool value)
		{
			options.ShowRowGrandTotals = value;
		}
	}
}
