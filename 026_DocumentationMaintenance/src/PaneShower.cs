using EnvDTE;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for point.TryToShow(how, pointOrCount).
    /// </summary>
    internal static class PaneShower
    {
        public static bool TryToShow(TextPoint point, vsPaneShowHow how, object pointOrCount)
        {
            return point.TryToShow(how, pointOrCount);
        }
    }
}
