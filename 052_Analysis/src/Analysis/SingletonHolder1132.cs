using Infragistics.Win.UltraWinGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for Selected.Cells.
	/// </summary>
	internal static class SingletonHolder1132
	{
		public static SelectedCellsCollection Invoke(Selected selected)
		{
			return selected.Cells;
		}
	}
}
