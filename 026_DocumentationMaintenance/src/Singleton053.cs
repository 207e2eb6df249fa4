using EnvDTE;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for parameter.Name.
    /// </summary>
    internal static class Singleton053
    {
        public static string GetName(CodeParameter parameter)
        {
            return parameter.Name;
        }
    }
}
