using Infragistics.Win.UltraWinGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for SelectedColsCollection.Clear.
	/// </summary>
	internal static class InstanceHolder1232
	{
		public static void Invoke(SelectedColsCollection columns)
		{
			columns.Clear();
		}
	}
}
