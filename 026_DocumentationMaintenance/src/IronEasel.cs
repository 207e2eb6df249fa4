namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for object.ReferenceEquals (the cached reflection members of the Roslyn accessors).
    /// </summary>
    internal static class IronEasel
    {
        public static bool IsReferenceEqual(object objA, object objB)
        {
            return ReferenceEquals(objA, objB);
        }
    }
}
