using System;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for value.GetType().
    /// </summary>
    internal static class SingletonHolder552
    {
        public static Type GetTypeOf(object value)
        {
            return value.GetType();
        }
    }
}
