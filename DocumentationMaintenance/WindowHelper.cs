using EnvDTE;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for window.Type.
    /// </summary>
    internal static class WindowHelper
    {
        public static vsWindowType GetWindowType(Window window)
        {
            return window.Type;
        }
    }
}
