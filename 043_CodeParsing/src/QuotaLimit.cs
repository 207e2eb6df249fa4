using System.IO;

namespace CodeParsing
{
    /// <summary>
    /// Stands for the plain call its callers make: reading an unsigned number.
    /// </summary>
    internal static class QuotaLimit
    {
        public static uint Invoke(BinaryReader reader)
        {
            return reader.ReadUInt32();
        }
    }
}
