using System;

namespace CodeParsing
{
    /// <summary>
    /// Stands for the plain call its callers make: the element type of an array or pointer type.
    /// </summary>
    internal static class InstanceHolder01
    {
        public static Type Invoke(Type type)
        {
            return type.GetElementType();
        }
    }
}
