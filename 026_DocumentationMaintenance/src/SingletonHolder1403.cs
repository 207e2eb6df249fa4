using Microsoft.Win32;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for key.SetValue(name, value).
    /// </summary>
    internal static class SingletonHolder1403
    {
        public static void SetValue(RegistryKey key, string name, object value)
        {
            key.SetValue(name, value);
        }
    }
}
