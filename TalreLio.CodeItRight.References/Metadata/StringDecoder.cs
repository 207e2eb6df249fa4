using System.Text;

namespace Metadata
{
    /// <summary>
    /// Stands for a plain framework call at its call sites.
    /// </summary>
    internal static class StringDecoder
    {
        public static string Invoke(Encoding encoding, byte[] bytes)
        {
            return encoding.GetString(bytes);
        }
    }
}
