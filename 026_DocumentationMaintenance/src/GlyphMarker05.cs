namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for object.ReferenceEquals (the cached reflection types of the Roslyn accessors).
    /// </summary>
    internal static class GlyphMarker05
    {
        public static bool IsReferenceEqual(object objA, object objB)
        {
            return ReferenceEquals(objA, objB);
        }
    }
}
