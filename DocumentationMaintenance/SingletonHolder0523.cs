using Microsoft.Win32;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for key.GetValue(name).
    /// </summary>
    internal static class SingletonHolder0523
    {
        public static object GetValue(RegistryKey key, string name)
        {
            return key.GetValue(name);
        }
    }
}
