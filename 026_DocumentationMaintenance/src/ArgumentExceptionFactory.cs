using System;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for new ArgumentNullException(paramName).
    /// </summary>
    internal static class ArgumentExceptionFactory
    {
        public static ArgumentNullException Create(string paramName)
        {
            return new ArgumentNullException(paramName);
        }
    }
}
