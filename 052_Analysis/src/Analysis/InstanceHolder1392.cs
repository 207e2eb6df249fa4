using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for UltraGridCell.Appearance.
	/// </summary>
	internal static class InstanceHolder1392
	{
		public static Appearance Invoke(UltraGridCell cell)
		{
			return cell.Appearance;
		}
	}
}
