using EnvDTE;

namespace Analysis
{
	/// <summary>
	/// Stands for Solution.FindProjectItem.
	/// </summary>
	internal static class SlotMarker
	{
		public static ProjectItem FindProjectItem(Solution solution, string fileName)
		{
			return solution.FindProjectItem(fileName);
		}
	}
}
