using Infragistics.Win;
using Infragistics.Win.UltraWinTabControl;

namespace Analysis
{
	/// <summary>
	/// Stands for tab.SelectedAppearance.
	/// </summary>
	internal static class OverlayHolder
	{
		public static Appearance ccb5042269a559d2f82228c68a55c0537(UltraTab tab)
		{
			return tab.SelectedAppearance;
		}
	}
}
