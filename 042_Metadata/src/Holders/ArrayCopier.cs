using System;
using System.Collections;

namespace Metadata
{
    /// <summary>
    /// Stands for a plain framework call at its call sites.
    /// </summary>
    internal static class ArrayCopier
    {
        public static void Invoke(ArrayList list, Array array, int index)
        {
            list.CopyTo(array, index);
        }
    }
}
