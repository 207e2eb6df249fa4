using Infragistics.Win.UltraWinToolbars;

namespace Analysis
{
	/// <summary>
	/// Stands for sharedProps.ToolTipText = text.
	/// </summary>
	internal static class c8f50e5c109d5dfa128bda41a2511a7a8
	{
		public static void ccb5042269a559d2f82228c68a55c0537(SharedProps sharedProps, string text)
		{
			sharedProps.ToolTipText = text;
		}
	}
}
