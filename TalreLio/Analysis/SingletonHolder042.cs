using Infragistics.Win.UltraWinGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for setting UltraGridCell.Activation.
	/// </summary>
	internal static class SingletonHolder042
	{
		public static void Invoke(UltraGridCell cell, Activation activation)
		{
			cell.Activation = activation;
		}
	}
}
