using EnvDTE;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for selection.MoveToPoint(point, extend).
    /// </summary>
    internal static class InstanceHolder50
    {
        public static void MoveToPoint(TextSelection selection, TextPoint point, bool extend)
        {
            selection.MoveToPoint(point, extend);
        }
    }
}
