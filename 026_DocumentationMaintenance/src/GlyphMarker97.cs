using EnvDTE;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for editPoint.EndOfDocument().
    /// </summary>
    internal static class GlyphMarker97
    {
        public static void Invoke(EditPoint editPoint)
        {
            editPoint.EndOfDocument();
        }
    }
}
