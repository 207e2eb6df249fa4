using EnvDTE80;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for codeClass.Name.
    /// </summary>
    internal static class SingletonHolder1033
    {
        public static string GetName(CodeClass2 codeClass)
        {
            return codeClass.Name;
        }
    }
}
