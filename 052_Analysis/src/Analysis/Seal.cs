using Infragistics.Win.UltraWinGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for SelectedRowsCollection.Clear.
	/// </summary>
	internal static class Seal
	{
		public static void Invoke(SelectedRowsCollection rows)
		{
			rows.Clear();
		}
	}
}
