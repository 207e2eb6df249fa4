using System.Collections.Generic;

namespace CodeParsing
{
    /// <summary>
    /// Stands for the plain call its callers make: the list's enumerator.
    /// </summary>
    internal static class NotifierHub
    {
        public static List<T>.Enumerator GetEnumerator<T>(List<T> list)
        {
            return list.GetEnumerator();
        }
    }
}
