using System;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for Convert.ToInt16(value, provider).
    /// </summary>
    internal static class SingletonHolder0983
    {
        public static short ToInt16(string value, IFormatProvider provider)
        {
            return Convert.ToInt16(value, provider);
        }
    }
}
