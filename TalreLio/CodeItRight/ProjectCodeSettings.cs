using EnvDTE;

namespace TalreLio.CodeItRight
{
	/// <summary>
	/// Stands for the default namespace a project gives new code when its DefaultNamespace
	/// property is missing: the project's name, as the IDE names it for a new project.
	/// </summary>
	internal static class ProjectCodeSettings
	{
		public static string GetDefaultNamespace(Project project)
		{
			return project.Name;
		}
	}
}
