using System.Management;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for property.Value.
    /// </summary>
    internal static class Singleton009
    {
        public static object GetValue(PropertyData property)
        {
            return property.Value;
        }
    }
}
