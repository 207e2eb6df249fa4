using System.Reflection;

namespace CodeParsing
{
    /// <summary>
    /// Stands for the plain call its callers make: whether a method is protected internal.
    /// </summary>
    internal static class SingletonHolder092
    {
        public static bool Invoke(MethodInfo method)
        {
            return method.IsFamilyOrAssembly;
        }
    }
}
