using System;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for object.GetType().
    /// </summary>
    internal static class SingletonHolder0193
    {
        public static Type GetObjectType(object obj)
        {
            return obj.GetType();
        }

        public static Type Invoke(object obj)
        {
            return obj.GetType();
        }

        public static Type GetRuntimeType(object obj)
        {
            return obj.GetType();
        }
    }
}
