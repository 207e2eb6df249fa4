using System.Text;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for builder.Length = length.
    /// </summary>
    internal static class StaticHolder121
    {
        public static void SetLength(StringBuilder builder, int length)
        {
            builder.Length = length;
        }
    }
}
