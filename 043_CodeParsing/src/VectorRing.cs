using System.Reflection;

namespace CodeParsing
{
    /// <summary>
    /// Stands for the plain call its callers make: whether a method is public.
    /// </summary>
    internal static class VectorRing
    {
        public static bool Invoke(MethodInfo method)
        {
            return method.IsPublic;
        }
    }
}
