using System.IO;

namespace CodeParsing
{
    /// <summary>
    /// Stands for the plain call its callers make: reading a string.
    /// </summary>
    internal static class NoteBook
    {
        public static string Invoke(BinaryReader reader)
        {
            return reader.ReadString();
        }
    }
}
