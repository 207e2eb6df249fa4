using System.IO;

namespace Metadata
{
    /// <summary>
    /// Stands for a plain framework call at its call sites.
    /// </summary>
    internal static class SingletonHolder14
    {
        public static void Invoke(Stream stream, long position)
        {
            stream.Position = position;
        }
    }
}
