using System;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for Convert.ToBoolean(value).
    /// </summary>
    internal static class InstanceHolder0343
    {
        public static bool ToBoolean(string value)
        {
            return Convert.ToBoolean(value);
        }
    }
}
