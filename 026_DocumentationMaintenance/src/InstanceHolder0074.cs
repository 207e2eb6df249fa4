using EnvDTE80;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for evt.IsShared.
    /// </summary>
    internal static class InstanceHolder0074
    {
        public static bool Invoke(CodeEvent evt)
        {
            return evt.IsShared;
        }
    }
}
