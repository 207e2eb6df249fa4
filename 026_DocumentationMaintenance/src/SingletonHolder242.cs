using EnvDTE80;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for evt.Name.
    /// </summary>
    internal static class SingletonHolder242
    {
        public static string Invoke(CodeEvent evt)
        {
            return evt.Name;
        }
    }
}
