using System.IO;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for Directory.GetCurrentDirectory().
    /// </summary>
    internal static class InstanceHolder1213
    {
        public static string GetXmlFileFullPath()
        {
            return Directory.GetCurrentDirectory();
        }
    }
}
