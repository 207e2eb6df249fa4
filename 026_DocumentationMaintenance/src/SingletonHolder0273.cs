using EnvDTE80;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for parameter.ParameterKind.
    /// </summary>
    internal static class SingletonHolder0273
    {
        public static vsCMParameterKind GetParameterKind(CodeParameter2 parameter)
        {
            return parameter.ParameterKind;
        }
    }
}
