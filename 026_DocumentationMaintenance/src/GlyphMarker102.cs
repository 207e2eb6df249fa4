namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for text.GetHashCode().
    /// </summary>
    internal static class GlyphMarker102
    {
        public static int GetHash(string text)
        {
            return text.GetHashCode();
        }
    }
}
