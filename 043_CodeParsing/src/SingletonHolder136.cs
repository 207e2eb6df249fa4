using System.Collections.Generic;

namespace CodeParsing
{
    /// <summary>
    /// Stands for the plain call its callers make: moves a list enumerator on.
    /// </summary>
    internal static class SingletonHolder136
    {
        public static bool MoveNext<T>(ref List<T>.Enumerator enumerator)
        {
            return enumerator.MoveNext();
        }
    }
}
