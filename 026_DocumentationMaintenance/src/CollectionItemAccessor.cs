using System.Collections.ObjectModel;
using EnvDTE;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for collection[index].
    /// </summary>
    internal static class CollectionItemAccessor
    {
        public static CodeElement GetItem(Collection<CodeElement> collection, int index)
        {
            return collection[index];
        }
    }
}
