using System.Text;

namespace CodeParsing
{
    /// <summary>
    /// Stands for the plain call its callers make: a new string builder.
    /// </summary>
    internal static class CodecPair
    {
        public static StringBuilder CreateBuilder()
        {
            return new StringBuilder();
        }
    }
}
