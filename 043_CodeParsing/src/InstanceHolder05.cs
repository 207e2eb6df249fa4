using System;

namespace CodeParsing
{
    /// <summary>
    /// Stands for the plain call its callers make: the position of a generic parameter.
    /// </summary>
    internal static class InstanceHolder05
    {
        public static int Invoke(Type type)
        {
            return type.GenericParameterPosition;
        }
    }
}
