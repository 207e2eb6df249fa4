using Infragistics.Win.UltraWinGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for UltraGridRow.Activation.
	/// </summary>
	internal static class RowActivationAccessor
	{
		public static Activation Invoke(UltraGridRow row)
		{
			return row.Activation;
		}
	}
}
