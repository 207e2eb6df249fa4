using System.IO;

namespace CodeParsing
{
    /// <summary>
    /// Stands for the plain call its callers make: writing an unsigned number.
    /// </summary>
    internal static class InstanceHolder68
    {
        public static void Invoke(BinaryWriter writer, uint value)
        {
            writer.Write(value);
        }
    }
}
