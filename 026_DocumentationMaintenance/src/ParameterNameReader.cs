using EnvDTE;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for parameter.Type.
    /// </summary>
    internal static class ParameterNameReader
    {
        public static CodeTypeRef GetTypeRef(CodeParameter parameter)
        {
            return parameter.Type;
        }
    }
}
