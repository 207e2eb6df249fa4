using System;

namespace CodeParsing
{
    /// <summary>
    /// Stands for the plain call its callers make: whether a type is an array.
    /// </summary>
    internal static class SingletonHolder067
    {
        public static bool Invoke(Type type)
        {
            return type.IsArray;
        }
    }
}
