using System.IO;

namespace Metadata
{
    /// <summary>
    /// Stands for a plain framework call at its call sites.
    /// </summary>
    internal static class UIntWriter
    {
        public static void Invoke(BinaryWriter writer, uint value)
        {
            writer.Write(value);
        }
    }
}
