using EnvDTE;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for selection.ActivePoint.
    /// </summary>
    internal static class Marker087
    {
        public static TextPoint GetActivePoint(TextSelection selection)
        {
            return selection.ActivePoint;
        }
    }
}
