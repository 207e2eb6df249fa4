namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for project.Name.
    /// </summary>
    internal static class ProjectNameProvider
    {
        public static string GetName(EnvDTE.Project project)
        {
            return project.Name;
        }
    }
}
