using System.Text;

namespace Metadata
{
    /// <summary>
    /// Stands for a plain framework call at its call sites.
    /// </summary>
    internal static class ConstantEncoding
    {
        public static Encoding Call()
        {
            return Encoding.Unicode;
        }
    }
}
