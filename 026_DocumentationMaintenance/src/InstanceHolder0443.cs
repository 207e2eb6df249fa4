
namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for object.ReferenceEquals.
    /// </summary>
    internal static class InstanceHolder0443
    {
        public static bool IsReferenceEqual(object objA, object objB)
        {
            return ReferenceEquals(objA, objB);
        }
    }
}
