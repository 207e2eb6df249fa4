using System;
using System.Collections;

namespace Metadata
{
    /// <summary>
    /// Stands for a plain framework call at its call sites.
    /// </summary>
    internal static class SingletonHolder35
    {
        public static Array Invoke(ArrayList list, Type type)
        {
            return list.ToArray(type);
        }
    }
}
