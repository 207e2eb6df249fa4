using System.Reflection;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for MethodBase.Invoke(obj, parameters).
    /// </summary>
    internal static class SingletonHolder0544
    {
        public static object Invoke(MethodInfo method, object obj, object[] parameters)
        {
            return method.Invoke(obj, parameters);
        }

        public static object InvokeMethod(MethodInfo method, object obj, object[] parameters)
        {
            return method.Invoke(obj, parameters);
        }
    }
}
