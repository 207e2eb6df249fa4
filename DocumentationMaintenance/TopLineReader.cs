using EnvDTE;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for selection.TopLine.
    /// </summary>
    internal static class TopLineReader
    {
        public static int GetTopLine(TextSelection selection)
        {
            return selection.TopLine;
        }
    }
}
