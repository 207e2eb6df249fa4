using System.Collections;
using EnvDTE;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for commands.GetEnumerator().
    /// </summary>
    internal static class SingletonHolder0223
    {
        public static IEnumerator GetEnumerator(Commands commands)
        {
            return commands.GetEnumerator();
        }
    }
}
