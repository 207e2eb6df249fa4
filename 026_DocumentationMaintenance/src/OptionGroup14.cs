using EnvDTE;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for commands.Item(name, id).
    /// </summary>
    internal static class OptionGroup14
    {
        public static Command Item(Commands commands, object index, int id)
        {
            return commands.Item(index, id);
        }
    }
}
