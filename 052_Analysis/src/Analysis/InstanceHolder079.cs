using EnvDTE;

namespace Analysis
{
	/// <summary>
	/// Stands for SolutionBuild.Clean.
	/// </summary>
	internal static class InstanceHolder079
	{
		public static void Invoke(SolutionBuild solutionBuild, bool waitForCleanToFinish)
		{
			solutionBuild.Clean(waitForCleanToFinish);
		}
	}
}
