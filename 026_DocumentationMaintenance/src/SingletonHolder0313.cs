using EnvDTE80;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for parameter.Language.
    /// </summary>
    internal static class SingletonHolder0313
    {
        public static string GetLanguage(CodeParameter2 parameter)
        {
            return parameter.Language;
        }
    }
}
