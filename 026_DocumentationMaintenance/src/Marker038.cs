using EnvDTE;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for startPoint.GetText(endPoint).
    /// </summary>
    internal static class Marker038
    {
        public static string Invoke(EditPoint startPoint, EditPoint endPoint)
        {
            return startPoint.GetText(endPoint);
        }
    }
}
