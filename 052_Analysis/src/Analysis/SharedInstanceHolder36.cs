using Infragistics.Win;
using Infragistics.Win.UltraWinTabControl;

namespace Analysis
{
	/// <summary>
	/// Stands for tabControl.Tabs.
	/// </summary>
	internal static class SharedInstanceHolder36
	{
		public static UltraTabsCollection Invoke(UltraTabControl tabControl)
		{
			return tabControl.Tabs;
		}
	}
}
