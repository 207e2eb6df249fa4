
namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for string.Concat of its arguments.
    /// </summary>
    internal static class StringConcatenator
    {
        public static string Concat(params object[] values)
        {
            return string.Concat(values);
        }
    }
}
