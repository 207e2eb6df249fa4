using EnvDTE;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for window.Activate().
    /// </summary>
    internal static class SingletonHolder0452
    {
        public static void Activate(Window window)
        {
            window.Activate();
        }
    }
}
