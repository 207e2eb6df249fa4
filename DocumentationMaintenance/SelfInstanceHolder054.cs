using System.Management;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for new ManagementClass(path).
    /// </summary>
    internal static class SelfInstanceHolder054
    {
        public static ManagementClass Create(string path)
        {
            return new ManagementClass(path);
        }
    }
}
