using EnvDTE;
using VSLangProj;

namespace Analysis
{
	/// <summary>
	/// Stands for vsProject.GetUniqueFilename(project, itemName, extension): the IDE's unique name for a new item in the
	/// project (Rule1.cs).
	/// </summary>
	internal static class InstanceHolder0413
	{
		public static string ccb5042269a559d2f82228c68a55c0537(VSProject vsProject, Project project, string itemName, string extension)
		{
			return vsProject.GetUniqueFilename(project, itemName, extension);
		}
	}
}
