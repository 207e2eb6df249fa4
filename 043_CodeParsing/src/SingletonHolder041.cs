using System;

namespace CodeParsing
{
    /// <summary>
    /// Stands for the plain call its callers make: the message of an exception.
    /// </summary>
    internal static class SingletonHolder041
    {
        public static string GetMessage(Exception exception)
        {
            return exception.Message;
        }
    }
}
