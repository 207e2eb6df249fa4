using System.IO;

namespace Metadata
{
    /// <summary>
    /// Stands for a plain framework call at its call sites.
    /// </summary>
    internal static class StringWriter
    {
        public static void Invoke(BinaryWriter writer, string value)
        {
            writer.Write(value);
        }
    }
}
