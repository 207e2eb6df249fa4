using System;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for Convert.ToInt32(decimal).
    /// </summary>
    internal static class SingletonHolder1192
    {
        public static int ToInt32(decimal value)
        {
            return Convert.ToInt32(value);
        }
    }
}
