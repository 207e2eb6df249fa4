using EnvDTE;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for undoContext.Open(name, strict).
    /// </summary>
    internal static class SelfInstanceHolder027
    {
        public static void Open(UndoContext undoContext, string name, bool strict)
        {
            undoContext.Open(name, strict);
        }
    }
}
