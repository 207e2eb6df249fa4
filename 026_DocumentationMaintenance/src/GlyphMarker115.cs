using System.Collections.Generic;
using System.Collections.ObjectModel;
using EnvDTE;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for collection.GetEnumerator().
    /// </summary>
    internal static class GlyphMarker115
    {
        public static IEnumerator<CodeElement> GetEnumerator(Collection<CodeElement> collection)
        {
            return collection.GetEnumerator();
        }
    }
}
