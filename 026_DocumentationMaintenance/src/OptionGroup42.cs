using System.Text;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for builder.Insert(index, value, count).
    /// </summary>
    internal static class OptionGroup42
    {
        public static StringBuilder InsertRepeated(StringBuilder builder, int index, string value, int count)
        {
            return builder.Insert(index, value, count);
        }
    }
}
