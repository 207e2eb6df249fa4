using EnvDTE;

namespace Analysis
{
	/// <summary>
	/// Stands for project.Kind, the project's language GUID.
	/// </summary>
	internal static class SingletonHolder053
	{
		public static string ccb5042269a559d2f82228c68a55c0537(Project project)
		{
			return project.Kind;
		}
	}
}
