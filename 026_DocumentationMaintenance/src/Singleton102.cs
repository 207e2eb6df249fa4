using EnvDTE;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for selection.TopLine.
    /// </summary>
    internal static class Singleton102
    {
        public static int GetTopLine(TextSelection selection)
        {
            return selection.TopLine;
        }
    }
}
