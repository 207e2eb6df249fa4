using System.IO;

namespace CodeParsing
{
    /// <summary>
    /// Stands for the plain call its callers make: joining two paths.
    /// </summary>
    internal static class SingletonHolder061
    {
        public static string Invoke(string path1, string path2)
        {
            return Path.Combine(path1, path2);
        }
    }
}
