using System.Collections.Generic;

namespace CodeParsing
{
    /// <summary>
    /// Stands for the plain call its callers make: a sequence's enumerator.
    /// </summary>
    internal static class EnumeratorProvider
    {
        public static IEnumerator<T> GetEnumerator2<T>(IEnumerable<T> items)
        {
            return items.GetEnumerator();
        }
    }
}
