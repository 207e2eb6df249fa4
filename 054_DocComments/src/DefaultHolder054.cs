using System;

namespace DocComments
{
    /// <summary>
    /// Stands for string.Format(provider, format, args).
    /// </summary>
    internal static class DefaultHolder054
    {
        public static string Call(IFormatProvider provider, string format, object[] args)
        {
            return string.Format(provider, format, args);
        }

        public static string Invoke(IFormatProvider provider, string format, object[] args)
        {
            return string.Format(provider, format, args);
        }
    }
}
