using System.Collections;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for table[key] = value.
    /// </summary>
    internal static class SingletonHolder38
    {
        public static void SetItem(Hashtable table, object key, object value)
        {
            table[key] = value;
        }
    }
}
