using Infragistics.Win.UltraWinToolbars;

namespace Analysis
{
	/// <summary>
	/// Stands for sharedProps.Visible = visible.
	/// </summary>
	internal static class SelfHolder027
	{
		public static void ccb5042269a559d2f82228c68a55c0537(SharedProps sharedProps, bool visible)
		{
			sharedProps.Visible = visible;
		}
	}
}
