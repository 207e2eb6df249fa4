using Infragistics.Win.UltraWinGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for setting UltraGridRow.Selected.
	/// </summary>
	internal static class StaticHolder052
	{
		public static void Invoke(UltraGridRow row, bool selected)
		{
			row.Selected = selected;
		}
	}
}
