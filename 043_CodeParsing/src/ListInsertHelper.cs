using System.Collections;

namespace CodeParsing
{
    /// <summary>
    /// Stands for the plain call its callers make: inserting into a list.
    /// </summary>
    internal static class ListInsertHelper
    {
        public static void Invoke(ArrayList list, int index, object value)
        {
            list.Insert(index, value);
        }
    }
}
