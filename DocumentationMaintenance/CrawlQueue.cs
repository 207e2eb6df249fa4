using System.Management;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for managementObject.Properties.
    /// </summary>
    internal static class CrawlQueue
    {
        public static PropertyDataCollection GetProperties(ManagementBaseObject managementObject)
        {
            return managementObject.Properties;
        }
    }
}
