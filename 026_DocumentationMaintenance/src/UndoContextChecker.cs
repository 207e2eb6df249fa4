using EnvDTE;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for undoContext.IsOpen.
    /// </summary>
    internal static class UndoContextChecker
    {
        public static bool IsOpen(UndoContext undoContext)
        {
            return undoContext.IsOpen;
        }
    }
}
