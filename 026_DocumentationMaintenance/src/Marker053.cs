namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for string.Concat(values).
    /// </summary>
    internal static class Marker053
    {
        public static string Concat(params string[] values)
        {
            return string.Concat(values);
        }
    }
}
