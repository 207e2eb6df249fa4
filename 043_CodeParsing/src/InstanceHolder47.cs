using System.IO;

namespace CodeParsing
{
    /// <summary>
    /// Stands for the plain call its callers make: reading a number.
    /// </summary>
    internal static class InstanceHolder47
    {
        public static int Invoke(BinaryReader reader)
        {
            return reader.ReadInt32();
        }
    }
}
