using EnvDTE;

namespace TalreLio.Core.Wrappers
{
    /// <summary>
    /// An IDE project's properties, read in one place.
    /// </summary>
    public static class ProjectWrapper
    {
        public static string GetName(EnvDTE.Project project)
        {
            return project.Name;
        }
    }
}
