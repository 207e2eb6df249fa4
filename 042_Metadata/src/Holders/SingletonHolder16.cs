using System.Collections.Specialized;

namespace Metadata
{
    /// <summary>
    /// Stands for a plain framework call at its call sites.
    /// </summary>
    internal static class SingletonHolder16
    {
        public static string Invoke(StringCollection collection, int index)
        {
            return collection[index];
        }
    }
}
