using System.Reflection;

namespace CodeParsing
{
    /// <summary>
    /// Stands for the plain call its callers make: whether a method is protected.
    /// </summary>
    internal static class SingletonHolder029
    {
        public static bool Invoke(MethodInfo method)
        {
            return method.IsFamily;
        }
    }
}
