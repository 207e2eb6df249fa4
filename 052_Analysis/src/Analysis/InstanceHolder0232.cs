using Infragistics.Win.UltraWinGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for Selected.Columns.
	/// </summary>
	internal static class InstanceHolder0232
	{
		public static SelectedColsCollection Invoke(Selected selected)
		{
			return selected.Columns;
		}
	}
}
