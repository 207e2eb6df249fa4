using EnvDTE80;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for function.Parent.
    /// </summary>
    internal static class InstanceHolder0312
    {
        public static object GetCodeElementFromFunction(CodeFunction2 function)
        {
            return function.Parent;
        }
    }
}
