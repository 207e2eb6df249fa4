using EnvDTE;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for editPoint.Line.
    /// </summary>
    internal static class SelfHolder105
    {
        public static int Invoke(EditPoint editPoint)
        {
            return editPoint.Line;
        }
    }
}
