using System.Text;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for builder.Append(value).
    /// </summary>
    internal static class LastCharRemover
    {
        public static StringBuilder AppendChar(StringBuilder builder, char value)
        {
            return builder.Append(value);
        }
    }
}
