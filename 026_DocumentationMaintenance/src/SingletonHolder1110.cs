using EnvDTE80;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for codeClass.IsGeneric.
    /// </summary>
    internal static class SingletonHolder1110
    {
        public static bool IsGeneric(CodeClass2 codeClass)
        {
            return codeClass.IsGeneric;
        }
    }
}
