using EnvDTE;

namespace Analysis
{
	/// <summary>
	/// Stands for Solution.SolutionBuild.
	/// </summary>
	internal static class Rim
	{
		public static SolutionBuild Invoke(Solution solution)
		{
			return solution.SolutionBuild;
		}
	}
}
