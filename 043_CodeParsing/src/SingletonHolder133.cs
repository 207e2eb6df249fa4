using System;

namespace CodeParsing
{
    /// <summary>
    /// Stands for the plain call its callers make: the line separator.
    /// </summary>
    internal static class SingletonHolder133
    {
        public static string GetValue()
        {
            return Environment.NewLine;
        }
    }
}
