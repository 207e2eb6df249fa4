using System.Management;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for enumerator.MoveNext().
    /// </summary>
    internal static class ReleaseNote
    {
        public static bool MoveNext(ManagementObjectCollection.ManagementObjectEnumerator enumerator)
        {
            return enumerator.MoveNext();
        }
    }
}
