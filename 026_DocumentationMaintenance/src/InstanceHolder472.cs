using System.Collections;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for IEnumerable.GetEnumerator().
    /// </summary>
    internal static class InstanceHolder472
    {
        public static IEnumerator GetEnumerator(IEnumerable enumerable)
        {
            return enumerable.GetEnumerator();
        }
    }
}
