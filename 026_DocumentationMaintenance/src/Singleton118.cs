using System;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for Convert.ToInt32(value).
    /// </summary>
    internal static class Singleton118
    {
        public static int ToInt32(string value)
        {
            return Convert.ToInt32(value);
        }
    }
}
