using System.Management;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for managementClass.GetInstances().
    /// </summary>
    internal static class OptionGroup104
    {
        public static ManagementObjectCollection GetInstances(ManagementClass managementClass)
        {
            return managementClass.GetInstances();
        }
    }
}
