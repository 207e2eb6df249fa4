using EnvDTE80;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for codeStruct.Name.
    /// </summary>
    internal static class StaticHolder140
    {
        public static string GetName(CodeStruct2 codeStruct)
        {
            return codeStruct.Name;
        }
    }
}
