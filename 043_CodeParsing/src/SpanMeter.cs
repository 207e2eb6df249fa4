using System.Reflection;

namespace CodeParsing
{
    /// <summary>
    /// Stands for the plain call its callers make: whether a method is final (sealed).
    /// </summary>
    internal static class SpanMeter
    {
        public static bool Invoke(MethodInfo method)
        {
            return method.IsFinal;
        }
    }
}
