using Infragistics.Win.UltraWinToolbars;

namespace Analysis
{
	/// <summary>
	/// Stands for sharedProps.Caption = caption.
	/// </summary>
	internal static class SelfHolder095
	{
		public static void ccb5042269a559d2f82228c68a55c0537(SharedProps sharedProps, string caption)
		{
			sharedProps.Caption = caption;
		}
	}
}
