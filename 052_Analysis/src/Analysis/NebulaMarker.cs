using Infragistics.Win;
using Infragistics.Win.UltraWinTabControl;

namespace Analysis
{
	/// <summary>
	/// Stands for tabs[index].
	/// </summary>
	internal static class NebulaMarker
	{
		public static UltraTab Invoke(UltraTabsCollection tabs, int index)
		{
			return tabs[index];
		}
	}
}
