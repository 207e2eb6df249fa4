using EnvDTE80;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Code-model reads of the generators: the parent of a variable.
    /// </summary>
    internal static class CodeModelHelper
    {
        public static object GetParent(CodeVariable2 variable)
        {
            return variable.Parent;
        }
    }
}
