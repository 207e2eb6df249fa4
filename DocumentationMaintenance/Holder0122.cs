using System.Management;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for properties[name].
    /// </summary>
    internal static class Holder0122
    {
        public static PropertyData GetItem(PropertyDataCollection properties, string name)
        {
            return properties[name];
        }
    }
}
