using System.IO;
using EnvDTE;
using VSLangProj;

namespace Analysis
{
	/// <summary>
	/// Stands for Path.Combine(Path.GetDirectoryName(project.FullName), itemName + extension): the path of a new item beside the project file.
	/// </summary>
	internal static class InstanceHolder0413
	{
		public static string ccb5042269a559d2f82228c68a55c0537(VSProject vsProject, Project project, string itemName, string extension)
		{
			return Path.Combine(Path.GetDirectoryName(project.FullName), itemName + extension);
		}
	}
}
