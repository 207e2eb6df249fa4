using EnvDTE;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for editPoint.MoveToLineAndOffset(line, offset).
    /// </summary>
    internal static class InstanceHolder1153
    {
        public static void Invoke(EditPoint editPoint, int line, int offset)
        {
            editPoint.MoveToLineAndOffset(line, offset);
        }
    }
}
