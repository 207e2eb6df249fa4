using System.Collections.ObjectModel;
using EnvDTE;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for collection.Add(element).
    /// </summary>
    internal static class GlyphMarker75
    {
        public static void Add(Collection<CodeElement> collection, CodeElement element)
        {
            collection.Add(element);
        }
    }
}
