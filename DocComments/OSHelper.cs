using System.Reflection;

namespace DocComments
{
    /// <summary>
    /// The package assembly's file, which the help build's loader domain opens
    /// (AssemblerService.GetRemoteLoader).
    /// </summary>
    internal static class OSHelper
    {
        public static string GetAssemblyPath()
        {
            return Assembly.GetExecutingAssembly().Location;
        }
    }
}
