using EnvDTE;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for editPoint.LineCharOffset.
    /// </summary>
    internal static class ColumnProvider
    {
        public static int Invoke(EditPoint editPoint)
        {
            return editPoint.LineCharOffset;
        }
    }
}
