using System.Collections;

namespace Metadata
{
    /// <summary>
    /// Stands for a plain framework call at its call sites.
    /// </summary>
    internal static class ListCounter
    {
        public static int Invoke(ArrayList list)
        {
            return list.Count;
        }
    }
}
