using System.Collections.Specialized;

namespace Metadata
{
    /// <summary>
    /// Stands for a plain framework call at its call sites.
    /// </summary>
    internal static class SingletonHolder17
    {
        public static int Invoke(StringCollection collection)
        {
            return collection.Count;
        }
    }
}
