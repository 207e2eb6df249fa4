using Microsoft.Win32;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for key.OpenSubKey(name, writable).
    /// </summary>
    internal static class InstanceHolder1034
    {
        public static RegistryKey OpenSubKey(RegistryKey key, string name, bool writable)
        {
            return key.OpenSubKey(name, writable);
        }
    }
}
