using System.Collections.ObjectModel;
using EnvDTE;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for collection.Count.
    /// </summary>
    internal static class SingletonHolder106
    {
        public static int GetCount(Collection<CodeElement> collection)
        {
            return collection.Count;
        }
    }
}
