using EnvDTE;
using EnvDTE80;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for evt.Type.
    /// </summary>
    internal static class InstanceHolder029
    {
        public static CodeTypeRef Invoke(CodeEvent evt)
        {
            return evt.Type;
        }
    }
}
