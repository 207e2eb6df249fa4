using System.Management;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for collection.GetEnumerator().
    /// </summary>
    internal static class ManagementObjectEnumeration
    {
        public static ManagementObjectCollection.ManagementObjectEnumerator GetEnumerator(ManagementObjectCollection collection)
        {
            return collection.GetEnumerator();
        }
    }
}
