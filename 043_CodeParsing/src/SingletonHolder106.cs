using System.Collections.Generic;

namespace CodeParsing
{
    /// <summary>
    /// Stands for the plain call its callers make: moves an enumerator on.
    /// </summary>
    internal static class SingletonHolder106
    {
        public static bool MoveNext<T>(IEnumerator<T> enumerator)
        {
            return enumerator.MoveNext();
        }
    }
}
