using EnvDTE80;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for function.FullName.
    /// </summary>
    internal static class SelfHolder019
    {
        public static string GetFullName(CodeFunction2 function)
        {
            return function.FullName;
        }
    }
}
