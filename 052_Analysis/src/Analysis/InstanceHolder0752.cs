using EnvDTE80;
using EnvDTE;

namespace Analysis
{
	/// <summary>
	/// Stands for DTE2.Solution.
	/// </summary>
	internal static class InstanceHolder0752
	{
		public static Solution Invoke(DTE2 application)
		{
			return application.Solution;
		}
	}
}
