using Infragistics.Win.UltraWinGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for setting UltraGridRow.Activation.
	/// </summary>
	internal static class InstanceHolder1342
	{
		public static void Invoke(UltraGridRow row, Activation activation)
		{
			row.Activation = activation;
		}
	}
}
