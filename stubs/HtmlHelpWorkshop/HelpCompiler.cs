// Stand-in for the HTML Help Workshop compiler (hhc.exe, an outside program not on this machine) as the
// documentation package's help build calls it: the index and project files are written in the working folder,
// and compiling produces no .chm (there is no compiler here).
using System.IO;

namespace DocComments
{
    public static class HelpCompiler
    {
        private static string workingFolder = string.Empty;

        /// <summary>Writes the help index (an empty site map) for the solution; true when it was written.</summary>
        public static bool CreateIndexFile(object solution, string workingDirectory)
        {
            workingFolder = workingDirectory;
            File.WriteAllText(Path.Combine(workingDirectory, "Index.hhk"), "<HTML><BODY><UL></UL></BODY></HTML>");
            return true;
        }

        /// <summary>Writes the help project naming the compiled file and its title; returns its path.</summary>
        public static string CreateProjectFile(string projectFileName, string helpName, string helpTitle)
        {
            string path = Path.Combine(workingFolder, projectFileName);
            File.WriteAllText(path, "[OPTIONS]\r\nCompiled file=" + helpName + ".chm\r\nIndex file=Index.hhk\r\nTitle=" + helpTitle + "\r\n");
            return path;
        }

        /// <summary>There is no compiler here: no .chm is produced.</summary>
        public static void Compile(string projectFilePath)
        {
        }
    }
}
