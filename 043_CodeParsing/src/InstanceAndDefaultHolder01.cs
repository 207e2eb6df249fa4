using System;

namespace CodeParsing
{
    /// <summary>
    /// Stands for the plain calls its callers make: an exception passed on as Exception, and a
    /// value's text.
    /// </summary>
    internal static class InstanceAndDefaultHolder01
    {
        public static Exception AsException(Exception exception)
        {
            return exception;
        }

        public static string ToText(object value)
        {
            return value.ToString();
        }
    }
}
