using System.IO;

namespace CodeParsing
{
    /// <summary>
    /// Stands for the plain call its callers make: writing a number.
    /// </summary>
    internal static class SingletonHolder075
    {
        public static void Invoke(BinaryWriter writer, int value)
        {
            writer.Write(value);
        }
    }
}
