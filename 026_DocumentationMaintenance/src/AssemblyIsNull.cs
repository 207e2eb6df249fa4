namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for object.ReferenceEquals (the Roslyn assemblies loaded once).
    /// </summary>
    internal static class AssemblyIsNull
    {
        public static bool IsReferenceEqual(object objA, object objB)
        {
            return ReferenceEquals(objA, objB);
        }

        public static bool IsEqual(object objA, object objB)
        {
            return ReferenceEquals(objA, objB);
        }
    }
}
