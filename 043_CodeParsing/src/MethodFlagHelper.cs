using System.Reflection;

namespace CodeParsing
{
    /// <summary>
    /// Stands for the plain call its callers make: whether a method is static.
    /// </summary>
    internal static class MethodFlagHelper
    {
        public static bool Invoke(MethodInfo method)
        {
            return method.IsStatic;
        }
    }
}
