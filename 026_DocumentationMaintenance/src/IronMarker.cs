using EnvDTE;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for editPoint.AbsoluteCharOffset.
    /// </summary>
    internal static class IronMarker
    {
        public static int Invoke(EditPoint editPoint)
        {
            return editPoint.AbsoluteCharOffset;
        }
    }
}
