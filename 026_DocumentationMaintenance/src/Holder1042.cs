using System.Text;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for builder.Append(value).
    /// </summary>
    internal static class Holder1042
    {
        public static StringBuilder Append2(StringBuilder builder, string value)
        {
            return builder.Append(value);
        }
    }
}
