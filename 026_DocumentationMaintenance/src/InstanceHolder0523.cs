using System.Collections;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for items.GetEnumerator().
    /// </summary>
    internal static class InstanceHolder0523
    {
        public static IEnumerator GetEnumerator(IEnumerable items)
        {
            return items.GetEnumerator();
        }
    }
}
