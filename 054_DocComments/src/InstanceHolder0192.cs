using System.IO;

namespace DocComments
{
    /// <summary>
    /// Stands for Path.Combine(path1, path2).
    /// </summary>
    internal static class InstanceHolder0192
    {
        public static string Call(string path1, string path2)
        {
            return Path.Combine(path1, path2);
        }
    }
}
