using Infragistics.Win;
using Infragistics.Win.UltraWinTabControl;

namespace Analysis
{
	/// <summary>
	/// Stands for tab.Selected = selected.
	/// </summary>
	internal static class InstanceHolder1313
	{
		public static void Invoke(UltraTab tab, bool selected)
		{
			tab.Selected = selected;
		}
	}
}
