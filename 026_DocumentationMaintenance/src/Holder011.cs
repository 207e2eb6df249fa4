using EnvDTE80;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for codeInterface.FullName.
    /// </summary>
    internal static class Holder011
    {
        public static string GetFullName(CodeInterface2 codeInterface)
        {
            return codeInterface.FullName;
        }
    }
}
