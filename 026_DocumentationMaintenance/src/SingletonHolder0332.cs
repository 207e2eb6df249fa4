using EnvDTE;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for command.Name.
    /// </summary>
    internal static class SingletonHolder0332
    {
        public static string GetName(Command command)
        {
            return command.Name;
        }
    }
}
