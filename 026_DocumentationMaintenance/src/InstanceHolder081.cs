using System.Collections;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for IEnumerator.MoveNext().
    /// </summary>
    internal static class InstanceHolder081
    {
        public static bool MoveNext(IEnumerator enumerator)
        {
            return enumerator.MoveNext();
        }
    }
}
