using System.Collections;

namespace Metadata
{
    /// <summary>
    /// Stands for a plain framework call at its call sites.
    /// </summary>
    internal static class ListItemAccessor
    {
        public static object Invoke(ArrayList list, int index)
        {
            return list[index];
        }
    }
}
