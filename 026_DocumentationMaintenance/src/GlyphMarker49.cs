using System.Reflection;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for the inequality of two assemblies.
    /// </summary>
    internal static class GlyphMarker49
    {
        public static bool IsNotEqual(Assembly left, Assembly right)
        {
            return left != right;
        }
    }
}
