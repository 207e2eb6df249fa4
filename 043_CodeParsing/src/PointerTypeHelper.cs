using System;

namespace CodeParsing
{
    /// <summary>
    /// Stands for the plain call its callers make: whether a type is a pointer.
    /// </summary>
    internal static class PointerTypeHelper
    {
        public static bool Invoke(Type type)
        {
            return type.IsPointer;
        }
    }
}
