using System.Collections;

namespace CodeParsing
{
    /// <summary>
    /// Stands for the plain call its callers make: the number of items of a stack.
    /// </summary>
    internal static class CollectionCounter
    {
        public static int Invoke(Stack stack)
        {
            return stack.Count;
        }
    }
}
