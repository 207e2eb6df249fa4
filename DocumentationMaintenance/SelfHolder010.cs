using System.Text;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Would turn one of BinaryDataUtility's hidden strings into text. The strings stay hidden: it
    /// returns none.
    /// </summary>
    internal static class SelfHolder010
    {
        public static string c0012a3cfd6f80130a0508007ae497b4b(Encoding encoding, byte[] data)
        {
            return null;
        }
    }
}
