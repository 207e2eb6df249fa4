using System.Collections;

namespace CodeParsing
{
    /// <summary>
    /// Stands for the plain call its callers make: pushing onto a stack.
    /// </summary>
    internal static class InstanceHolder39
    {
        public static void Invoke(Stack stack, object value)
        {
            stack.Push(value);
        }
    }
}
