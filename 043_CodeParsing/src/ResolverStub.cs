using System;

namespace CodeParsing
{
    /// <summary>
    /// Stands for the plain call its callers make: the stack trace of an exception.
    /// </summary>
    internal static class ResolverStub
    {
        public static string GetCallStack(Exception exception)
        {
            return exception.StackTrace;
        }
    }
}
