using System.IO;

namespace CodeParsing
{
    /// <summary>
    /// Stands for the plain call its callers make: the temp folder.
    /// </summary>
    internal static class SingletonHolder077
    {
        public static string Invoke()
        {
            return Path.GetTempPath();
        }
    }
}
