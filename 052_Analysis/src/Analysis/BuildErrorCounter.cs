using EnvDTE;

namespace Analysis
{
	/// <summary>
	/// Stands for SolutionBuild.LastBuildInfo (the number of projects that failed to build).
	/// </summary>
	internal static class BuildErrorCounter
	{
		public static int Invoke(SolutionBuild solutionBuild)
		{
			return solutionBuild.LastBuildInfo;
		}
	}
}
