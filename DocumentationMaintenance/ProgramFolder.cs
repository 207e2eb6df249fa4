using System.IO;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for Path.GetDirectoryName(typeof(ProgramFolder).Assembly.Location), the program's folder.
    /// </summary>
    internal static class ProgramFolder
    {
        public static string GetRootPath()
        {
            return Path.GetDirectoryName(typeof(ProgramFolder).Assembly.Location);
        }
    }
}
