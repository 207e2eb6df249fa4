using System.Collections;

namespace Metadata
{
    /// <summary>
    /// Stands for a plain framework call at its call sites.
    /// </summary>
    internal static class ArrayListAdder
    {
        public static int Invoke(ArrayList list, object value)
        {
            return list.Add(value);
        }
    }
}
