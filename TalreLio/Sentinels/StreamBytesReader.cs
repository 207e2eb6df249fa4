using System.IO;

namespace Sentinels
{
    /// <summary>
    /// Reads the embedded companion assembly for <see cref="EmbeddedAssemblyLoader"/>. That resource is hidden
    /// content the project does not decode, so this returns nothing.
    /// </summary>
    internal static class StreamBytesReader
    {
        internal static byte[] ReadBytes(int offset, Stream stream)
        {
            return null;
        }
    }
}
