using System.IO;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for Path.GetDirectoryName(typeof(SingletonHolder0483).Assembly.Location), the program's folder.
    /// </summary>
    internal static class SingletonHolder0483
    {
        public static string GetRootPath()
        {
            return Path.GetDirectoryName(typeof(SingletonHolder0483).Assembly.Location);
        }
    }
}
