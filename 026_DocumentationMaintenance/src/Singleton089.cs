using System;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for new Exception(message).
    /// </summary>
    internal static class Singleton089
    {
        public static Exception Create(string message)
        {
            return new Exception(message);
        }

        public static Exception CreateException(string message)
        {
            return new Exception(message);
        }

        public static Exception Invoke(string message)
        {
            return new Exception(message);
        }
    }
}
