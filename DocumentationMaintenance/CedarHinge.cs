using System.Management;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for enumerator.Current.
    /// </summary>
    internal static class CedarHinge
    {
        public static ManagementBaseObject GetCurrent(ManagementObjectCollection.ManagementObjectEnumerator enumerator)
        {
            return enumerator.Current;
        }
    }
}
