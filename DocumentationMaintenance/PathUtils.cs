using System.IO;
using System.Reflection;

namespace DocumentationMaintenance
{
    /// <summary>
    /// The folder an assembly was loaded from; null for an assembly without a file.
    /// </summary>
    internal static class PathUtils
    {
        public static string CheckLocation(Assembly assembly)
        {
            string location = assembly.Location;
            return string.IsNullOrEmpty(location) ? null : Path.GetDirectoryName(location);
        }
    }
}
