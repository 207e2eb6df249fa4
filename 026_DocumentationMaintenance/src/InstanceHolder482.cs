using System.Collections;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for IEnumerator.Current.
    /// </summary>
    internal static class InstanceHolder482
    {
        public static object GetCurrent(IEnumerator enumerator)
        {
            return enumerator.Current;
        }

        public static object Current(IEnumerator enumerator)
        {
            return enumerator.Current;
        }
    }
}
