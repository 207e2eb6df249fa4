using EnvDTE80;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for codeStruct.IsGeneric.
    /// </summary>
    internal static class InstanceHolder088
    {
        public static bool IsGeneric(CodeStruct2 codeStruct)
        {
            return codeStruct.IsGeneric;
        }
    }
}
