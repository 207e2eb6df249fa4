using System;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for exception.InnerException.
    /// </summary>
    internal static class SelfInstanceHolder127
    {
        public static Exception GetInnerException(Exception exception)
        {
            return exception.InnerException;
        }
    }
}
