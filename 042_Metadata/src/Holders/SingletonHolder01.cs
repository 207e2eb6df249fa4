using System.IO;

namespace Metadata
{
    /// <summary>
    /// Stands for a plain framework call at its call sites.
    /// </summary>
    internal static class SingletonHolder01
    {
        public static int Invoke(Stream stream)
        {
            return stream.ReadByte();
        }
    }
}
