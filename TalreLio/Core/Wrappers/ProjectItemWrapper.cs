using EnvDTE;

namespace TalreLio.Core.Wrappers
{
    /// <summary>
    /// An IDE project item's properties, read in one place.
    /// </summary>
    public static class ProjectItemWrapper
    {
        public static EnvDTE.Project GetContainingProject(ProjectItem projectItem)
        {
            return projectItem.ContainingProject;
        }
    }
}
