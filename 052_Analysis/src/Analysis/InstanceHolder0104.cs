using Infragistics.Win.UltraWinGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for SelectedCellsCollection.Clear.
	/// </summary>
	internal static class InstanceHolder0104
	{
		public static void Invoke(SelectedCellsCollection cells)
		{
			cells.Clear();
		}
	}
}
