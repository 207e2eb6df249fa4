using System;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for type.ToString().
    /// </summary>
    internal static class Singleton104
    {
        public static string Get(Type type)
        {
            return type.ToString();
        }
    }
}
