using System.Reflection;

namespace CodeParsing
{
    /// <summary>
    /// Stands for the plain call its callers make: whether a method is private.
    /// </summary>
    internal static class TimerPulse
    {
        public static bool Invoke(MethodInfo method)
        {
            return method.IsPrivate;
        }
    }
}
