using System.IO;

namespace Metadata
{
    /// <summary>
    /// Stands for a plain framework call at its call sites.
    /// </summary>
    internal static class ByteWriter
    {
        public static void Invoke(BinaryWriter writer, byte value)
        {
            writer.Write(value);
        }
    }
}
