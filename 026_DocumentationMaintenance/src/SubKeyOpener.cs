using Microsoft.Win32;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for key.CreateSubKey(name).
    /// </summary>
    internal static class SubKeyOpener
    {
        public static RegistryKey CreateSubKey(RegistryKey key, string name)
        {
            return key.CreateSubKey(name);
        }
    }
}
