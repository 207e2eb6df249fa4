using System;

namespace CodeParsing
{
    /// <summary>
    /// Stands for the plain call its callers make: the inner exception.
    /// </summary>
    internal static class CallStackReader
    {
        public static Exception GetInnerException(Exception exception)
        {
            return exception.InnerException;
        }
    }
}
