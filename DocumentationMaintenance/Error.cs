using System;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for new Exception(message).
    /// </summary>
    internal static class Error
    {
        public static Exception Create(string message)
        {
            return new Exception(message);
        }
    }
}
