using EnvDTE;
using EnvDTE80;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for evt.Access.
    /// </summary>
    internal static class OptionGroup06
    {
        public static vsCMAccess Invoke(CodeEvent evt)
        {
            return evt.Access;
        }
    }
}
