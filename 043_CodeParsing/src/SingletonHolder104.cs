using System.Collections.Generic;

namespace CodeParsing
{
    /// <summary>
    /// Stands for the plain call its callers make: a list enumerator's current item.
    /// </summary>
    internal static class SingletonHolder104
    {
        public static T GetCurrent<T>(ref List<T>.Enumerator enumerator)
        {
            return enumerator.Current;
        }
    }
}
