using System;

namespace Metadata
{
    /// <summary>
    /// Stands for a plain framework call at its call sites.
    /// </summary>
    internal static class ArgumentErrorFactory
    {
        public static ArgumentException Call(string message)
        {
            return new ArgumentException(message);
        }
    }
}
