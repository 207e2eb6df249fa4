using System.IO;

namespace DocComments
{
    /// <summary>
    /// Stands for Path.GetFullPath(path).
    /// </summary>
    internal static class LilacPandaHolder
    {
        public static string Call(string path)
        {
            return Path.GetFullPath(path);
        }
    }
}
