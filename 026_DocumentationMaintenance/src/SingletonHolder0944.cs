using EnvDTE;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for command.Bindings.
    /// </summary>
    internal static class SingletonHolder0944
    {
        public static object GetBindings(Command command)
        {
            return command.Bindings;
        }
    }
}
