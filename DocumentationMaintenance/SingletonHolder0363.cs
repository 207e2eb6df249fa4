using System;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for value.ToString(provider) of an int.
    /// </summary>
    internal static class SingletonHolder0363
    {
        public static string Format(ref int value, IFormatProvider provider)
        {
            return value.ToString(provider);
        }
    }
}
