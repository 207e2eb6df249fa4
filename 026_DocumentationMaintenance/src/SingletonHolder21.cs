using EnvDTE;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for undoContext.Close().
    /// </summary>
    internal static class SingletonHolder21
    {
        public static void Close(UndoContext undoContext)
        {
            undoContext.Close();
        }
    }
}
