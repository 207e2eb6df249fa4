using System.Text;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for builder.Insert(index, value).
    /// </summary>
    internal static class InstanceHolder0893
    {
        public static StringBuilder Substring(StringBuilder builder, int index, string value)
        {
            return builder.Insert(index, value);
        }
    }
}
