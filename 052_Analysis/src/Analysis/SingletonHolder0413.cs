using EnvDTE;

namespace Analysis
{
	/// <summary>
	/// Stands for SolutionBuild.BuildState.
	/// </summary>
	internal static class SingletonHolder0413
	{
		public static vsBuildState Invoke(SolutionBuild solutionBuild)
		{
			return solutionBuild.BuildState;
		}
	}
}
