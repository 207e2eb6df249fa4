using System;
using System.Collections;

namespace CodeParsing
{
    /// <summary>
    /// Stands for the plain call its callers make: copying a list to an array.
    /// </summary>
    internal static class FlagSet
    {
        public static Array Invoke(ArrayList list, Type type)
        {
            return list.ToArray(type);
        }
    }
}
