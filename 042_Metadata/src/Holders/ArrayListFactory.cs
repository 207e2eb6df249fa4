using System.Collections;

namespace Metadata
{
    /// <summary>
    /// Stands for a plain framework call at its call sites.
    /// </summary>
    internal static class ArrayListFactory
    {
        public static ArrayList Call()
        {
            return new ArrayList();
        }

        public static ArrayList Invoke()
        {
            return new ArrayList();
        }
    }
}
