using System;

namespace CodeParsing
{
    /// <summary>
    /// Stands for the plain call its callers make: the rank of an array type.
    /// </summary>
    internal static class ArrayRankHelper
    {
        public static int Invoke(Type type)
        {
            return type.GetArrayRank();
        }
    }
}
