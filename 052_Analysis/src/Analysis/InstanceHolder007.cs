using EnvDTE;

namespace Analysis
{
	/// <summary>
	/// Stands for ProjectItem.SaveAs.
	/// </summary>
	internal static class InstanceHolder007
	{
		public static bool SaveAs(ProjectItem projectItem, string newFileName)
		{
			return projectItem.SaveAs(newFileName);
		}
	}
}
