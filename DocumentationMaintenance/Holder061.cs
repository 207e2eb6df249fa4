using System;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for new Exception(message, innerException).
    /// </summary>
    internal static class Holder061
    {
        public static Exception CreateException(string message, Exception innerException)
        {
            return new Exception(message, innerException);
        }
    }
}
