using Infragistics.Win.UltraWinToolbars;

namespace Analysis
{
	/// <summary>
	/// Stands for element.Tool, the tool a label element shows.
	/// </summary>
	internal static class InstanceHolder061
	{
		public static ToolBase ccb5042269a559d2f82228c68a55c0537(LabelToolUIElement element)
		{
			return element.Tool;
		}
	}
}
