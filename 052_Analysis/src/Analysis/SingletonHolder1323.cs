using Infragistics.Win.UltraWinGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for setting UltraGrid.ActiveRow.
	/// </summary>
	internal static class SingletonHolder1323
	{
		public static void Invoke(UltraGrid grid, UltraGridRow row)
		{
			grid.ActiveRow = row;
		}
	}
}
