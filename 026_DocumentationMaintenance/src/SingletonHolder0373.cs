using System.Text;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for builder.Length.
    /// </summary>
    internal static class SingletonHolder0373
    {
        public static int GetLength(StringBuilder builder)
        {
            return builder.Length;
        }
    }
}
