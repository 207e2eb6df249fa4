using System.Reflection;

namespace CodeParsing
{
    /// <summary>
    /// Stands for the plain call its callers make: whether a method is internal.
    /// </summary>
    internal static class TicketQueue
    {
        public static bool Invoke(MethodInfo method)
        {
            return method.IsAssembly;
        }
    }
}
