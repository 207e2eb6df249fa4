using System;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for exception.Message.
    /// </summary>
    internal static class SingletonHolder0653
    {
        public static string GetMessage(Exception exception)
        {
            return exception.Message;
        }
    }
}
