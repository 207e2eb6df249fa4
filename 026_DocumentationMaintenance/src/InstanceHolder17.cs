using Microsoft.Win32;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for key.GetValue(name, defaultValue).
    /// </summary>
    internal static class InstanceHolder17
    {
        public static object GetValue(RegistryKey key, string name, object defaultValue)
        {
            return key.GetValue(name, defaultValue);
        }
    }
}
