using System.Collections.Generic;

namespace CodeParsing
{
    /// <summary>
    /// Stands for the plain call its callers make: the list's item at an index.
    /// </summary>
    internal static class UpdateStamp
    {
        public static T ElementAt<T>(List<T> list, int index)
        {
            return list[index];
        }
    }
}
