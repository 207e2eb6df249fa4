using EnvDTE80;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for codeInterface.IsGeneric.
    /// </summary>
    internal static class EmberDial
    {
        public static bool IsGeneric(CodeInterface2 codeInterface)
        {
            return codeInterface.IsGeneric;
        }
    }
}
