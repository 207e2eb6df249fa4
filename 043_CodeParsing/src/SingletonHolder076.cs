using System.Collections.Generic;

namespace CodeParsing
{
    /// <summary>
    /// Stands for the plain call its callers make: the list's count.
    /// </summary>
    internal static class SingletonHolder076
    {
        public static int Count<T>(List<T> list)
        {
            return list.Count;
        }
    }
}
