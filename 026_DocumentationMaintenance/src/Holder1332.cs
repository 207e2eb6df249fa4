using System.IO;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for new StreamWriter(stream).
    /// </summary>
    internal static class Holder1332
    {
        public static StreamWriter CreateStreamWriter(Stream stream)
        {
            return new StreamWriter(stream);
        }
    }
}
