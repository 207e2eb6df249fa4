using DevExpress.XtraPivotGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for options.ShowDataHeaders = value.
	/// </summary>
	internal static class SingletonHolder127
	{
		public static void Invoke(PivotGridOptionsView options, bool value)
		{
			options.ShowDataHeaders = value;
		}
	}
}
