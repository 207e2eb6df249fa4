using System.IO;

namespace DocComments
{
    /// <summary>
    /// Stands for Path.GetDirectoryName(path).
    /// </summary>
    internal static class BasilHolder
    {
        public static string Call(string path)
        {
            return Path.GetDirectoryName(path);
        }
    }
}
