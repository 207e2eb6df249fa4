using EnvDTE;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for element.ProjectItem.
    /// </summary>
    internal static class DeviceProfileStore
    {
        public static ProjectItem GetProjectItem(CodeElement element)
        {
            return element.ProjectItem;
        }
    }
}
