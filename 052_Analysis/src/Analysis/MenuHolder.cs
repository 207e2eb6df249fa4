using Infragistics.Win;
using Infragistics.Win.UltraWinTabControl;

namespace Analysis
{
	/// <summary>
	/// Stands for tabs.Appearance.
	/// </summary>
	internal static class MenuHolder
	{
		public static Appearance ccb5042269a559d2f82228c68a55c0537(UltraTabControl tabs)
		{
			return tabs.Appearance;
		}
	}
}
