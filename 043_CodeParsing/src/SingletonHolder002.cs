using System;

namespace CodeParsing
{
    /// <summary>
    /// Stands for the plain call its callers make: string.Format with a format provider.
    /// </summary>
    internal static class SingletonHolder002
    {
        public static string Format(IFormatProvider provider, string format, object[] args)
        {
            return string.Format(provider, format, args);
        }
    }
}
