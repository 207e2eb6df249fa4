using System.Collections.Generic;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for collection.Count.
    /// </summary>
    internal static class GlyphMarker30
    {
        public static int GetCount<T>(ICollection<T> collection)
        {
            return collection.Count;
        }
    }
}
