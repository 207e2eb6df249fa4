using System.Text;

namespace Metadata
{
    /// <summary>
    /// Stands for a plain framework call at its call sites.
    /// </summary>
    internal static class NameEncoding
    {
        public static Encoding Call()
        {
            return Encoding.UTF8;
        }
    }
}
