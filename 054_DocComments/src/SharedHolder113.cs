using System.IO;

namespace DocComments
{
    /// <summary>
    /// Stands for Path.GetFileName(path).
    /// </summary>
    internal static class SharedHolder113
    {
        public static string Call(string path)
        {
            return Path.GetFileName(path);
        }
    }
}
