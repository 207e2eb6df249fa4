using System.Collections;

namespace Metadata
{
    /// <summary>
    /// Stands for a plain framework call at its call sites.
    /// </summary>
    internal static class HashtableLookup
    {
        public static object Invoke(Hashtable table, object key)
        {
            return table[key];
        }
    }
}
