using Infragistics.Win.UltraWinGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for UltraGrid.PerformAction(UltraGridAction.ExitEditMode), which commits a pending cell edit.
	/// </summary>
	internal static class DeltaHolder
	{
		public static void Invoke(UltraGrid grid)
		{
			grid.PerformAction(UltraGridAction.ExitEditMode);
		}
	}
}
