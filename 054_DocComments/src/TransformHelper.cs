using System.IO;

namespace DocComments
{
    /// <summary>
    /// The help build's check before each costly stage (AssemblerService.TryCheckFile): the
    /// working folder must be there.
    /// </summary>
    internal static class TransformHelper
    {
        public static void Divide(string folder)
        {
            if (!Directory.Exists(folder))
            {
                throw new DirectoryNotFoundException("The help build folder does not exist: " + folder);
            }
        }
    }
}
