using EnvDTE;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for command.Bindings = value.
    /// </summary>
    internal static class SingletonHolder0403
    {
        public static void SetBindings(Command command, object value)
        {
            command.Bindings = value;
        }
    }
}
