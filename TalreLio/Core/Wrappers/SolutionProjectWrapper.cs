using EnvDTE;

namespace TalreLio.Core.Wrappers
{
    /// <summary>
    /// The properties of a project as the solution lists it, read in one place.
    /// </summary>
    public static class SolutionProjectWrapper
    {
        public static string GetFileName(EnvDTE.Project project)
        {
            return project.FileName;
        }
    }
}
