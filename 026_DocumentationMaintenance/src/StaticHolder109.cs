using System.IO;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for File.Copy(source, destination).
    /// </summary>
    internal static class StaticHolder109
    {
        public static void CopyFile(string source, string destination)
        {
            File.Copy(source, destination);
        }
    }
}
