using System.Text;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for builder.Clear().
    /// </summary>
    internal static class Singleton027
    {
        public static StringBuilder Clear(StringBuilder builder)
        {
            return builder.Clear();
        }
    }
}
