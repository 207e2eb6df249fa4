using EnvDTE;

namespace Analysis
{
	/// <summary>
	/// Stands for _DTE.Solution.
	/// </summary>
	internal static class ProjectItemResolver
	{
		public static Solution GetSolution(_DTE application)
		{
			return application.Solution;
		}
	}
}
