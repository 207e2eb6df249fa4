using System;

namespace Metadata
{
    /// <summary>
    /// Stands for a plain framework call at its call sites.
    /// </summary>
    internal static class SingletonHolder37
    {
        public static string Call(ref int value, string format, IFormatProvider provider)
        {
            return value.ToString(format, provider);
        }
    }
}
