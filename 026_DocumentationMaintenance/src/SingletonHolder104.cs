using EnvDTE;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for selection.GotoLine(line, select).
    /// </summary>
    internal static class SingletonHolder104
    {
        public static void GotoLine(TextSelection selection, int line, bool select)
        {
            selection.GotoLine(line, select);
        }
    }
}
