using EnvDTE;

namespace Analysis
{
	/// <summary>
	/// Stands for ProjectItem.FileNames[1].
	/// </summary>
	internal static class ProjectItemNames
	{
		public static string GetFileName(ProjectItem projectItem)
		{
			return projectItem.get_FileNames(1);
		}
	}
}
