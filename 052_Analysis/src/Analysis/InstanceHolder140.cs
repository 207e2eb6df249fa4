using Infragistics.Win.UltraWinToolbars;

namespace Analysis
{
	/// <summary>
	/// Stands for tool.Key.
	/// </summary>
	internal static class InstanceHolder140
	{
		public static string ccb5042269a559d2f82228c68a55c0537(ToolBase tool)
		{
			return tool.Key;
		}
	}
}
