using System.Text;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for new StringBuilder(capacity).
    /// </summary>
    internal static class Holder0702
    {
        public static StringBuilder CreateBuilder(int capacity)
        {
            return new StringBuilder(capacity);
        }

        public static StringBuilder CreateStringBuilder(int capacity)
        {
            return new StringBuilder(capacity);
        }
    }
}
