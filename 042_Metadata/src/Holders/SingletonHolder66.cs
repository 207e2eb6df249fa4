using System.Reflection;

namespace Metadata
{
    /// <summary>
    /// Stands for a plain framework call at its call sites.
    /// </summary>
    internal static class SingletonHolder66
    {
        public static ParameterInfo[] Invoke(MethodBase method)
        {
            return method.GetParameters();
        }
    }
}
