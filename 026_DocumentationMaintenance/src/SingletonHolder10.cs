using System.Text;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for builder.Insert(index, value).
    /// </summary>
    internal static class SingletonHolder10
    {
        public static StringBuilder InsertChar(StringBuilder builder, int index, char value)
        {
            return builder.Insert(index, value);
        }
    }
}
