using EnvDTE80;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for function.IsGeneric.
    /// </summary>
    internal static class SelfInstanceHolder052
    {
        public static bool IsGeneric(CodeFunction2 function)
        {
            return function.IsGeneric;
        }
    }
}
