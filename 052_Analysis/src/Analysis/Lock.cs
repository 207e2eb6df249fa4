using EnvDTE;

namespace Analysis
{
	/// <summary>
	/// Stands for Project.Name.
	/// </summary>
	internal static class Lock
	{
		public static string GetName(Project project)
		{
			return project.Name;
		}
	}
}
