using EnvDTE80;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for codeInterface.Name.
    /// </summary>
    internal static class Holder0972
    {
        public static string GetName(CodeInterface2 codeInterface)
        {
            return codeInterface.Name;
        }
    }
}
