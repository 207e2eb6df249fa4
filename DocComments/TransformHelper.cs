using System.IO;

namespace DocComments
{
    /// <summary>
    /// The help build's step before each costly stage (AssemblerService.TryCheckFile): the build
    /// works in its folder, whose theme files it then names relative to it ("Theme\transforms\...");
    /// its callers keep the current folder before it and set it back at their end. A missing
    /// folder throws (DirectoryNotFoundException), which the callers log and show.
    /// </summary>
    internal static class TransformHelper
    {
        public static void Divide(string folder)
        {
            Directory.SetCurrentDirectory(folder);
        }
    }
}
