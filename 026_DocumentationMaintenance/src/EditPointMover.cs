using EnvDTE;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for editPoint.MoveToPoint(point).
    /// </summary>
    internal static class EditPointMover
    {
        public static void Invoke(EditPoint editPoint, TextPoint point)
        {
            editPoint.MoveToPoint(point);
        }
    }
}
