using EnvDTE80;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for codeStruct.FullName.
    /// </summary>
    internal static class StaticHolder101
    {
        public static string GetFullName(CodeStruct2 codeStruct)
        {
            return codeStruct.FullName;
        }
    }
}
