using System.Collections.Generic;

namespace CodeParsing
{
    /// <summary>
    /// Stands for the plain call its callers make: an enumerator's current item.
    /// </summary>
    internal static class EnumeratorCurrent
    {
        public static T GetCurrent<T>(IEnumerator<T> enumerator)
        {
            return enumerator.Current;
        }
    }
}
