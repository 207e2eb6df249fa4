using Infragistics.Win.UltraWinToolbars;

namespace Analysis
{
	/// <summary>
	/// Stands for tool.SharedProps.
	/// </summary>
	internal static class SingletonHolder0502
	{
		public static SharedProps ccb5042269a559d2f82228c68a55c0537(ToolBase tool)
		{
			return tool.SharedProps;
		}
	}
}
