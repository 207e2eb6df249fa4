using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for UltraGridRow.Appearance.
	/// </summary>
	internal static class SingletonHolder0713
	{
		public static Appearance Invoke(UltraGridRow row)
		{
			return row.Appearance;
		}
	}
}
