using Infragistics.Win;
using Infragistics.Win.UltraWinTabControl;

namespace Analysis
{
	/// <summary>
	/// Stands for tab.Appearance.
	/// </summary>
	internal static class StaticHolder007
	{
		public static Appearance ccb5042269a559d2f82228c68a55c0537(UltraTab tab)
		{
			return tab.Appearance;
		}
	}
}
