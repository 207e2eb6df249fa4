namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for value.CompareTo(other).
    /// </summary>
    internal static class GlyphMarker68
    {
        public static int CompareTo(ref int value, int other)
        {
            return value.CompareTo(other);
        }
    }
}
