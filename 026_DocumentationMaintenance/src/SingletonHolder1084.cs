using System.Collections.ObjectModel;
using EnvDTE;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for new Collection<CodeElement>().
    /// </summary>
    internal static class SingletonHolder1084
    {
        public static Collection<CodeElement> Create()
        {
            return new Collection<CodeElement>();
        }
    }
}
