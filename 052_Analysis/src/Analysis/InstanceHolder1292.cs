using EnvDTE;

namespace Analysis
{
	/// <summary>
	/// Stands for SolutionBuild.Build.
	/// </summary>
	internal static class InstanceHolder1292
	{
		public static void Invoke(SolutionBuild solutionBuild, bool waitForBuildToFinish)
		{
			solutionBuild.Build(waitForBuildToFinish);
		}
	}
}
