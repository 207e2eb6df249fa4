using System.Reflection;

namespace Metadata
{
    /// <summary>
    /// Stands for a plain framework call at its call sites.
    /// </summary>
    internal static class AbstractMethodTest
    {
        public static bool Invoke(MethodBase method)
        {
            return method.IsAbstract;
        }
    }
}
