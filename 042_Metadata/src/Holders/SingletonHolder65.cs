using System.Collections.Specialized;

namespace Metadata
{
    /// <summary>
    /// Stands for a plain framework call at its call sites.
    /// </summary>
    internal static class SingletonHolder65
    {
        public static int Invoke(StringCollection collection, string value)
        {
            return collection.Add(value);
        }
    }
}
