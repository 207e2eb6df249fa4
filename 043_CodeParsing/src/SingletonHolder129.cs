using System.Collections;

namespace CodeParsing
{
    /// <summary>
    /// Stands for the plain call its callers make: popping a stack.
    /// </summary>
    internal static class SingletonHolder129
    {
        public static object Invoke(Stack stack)
        {
            return stack.Pop();
        }
    }
}
