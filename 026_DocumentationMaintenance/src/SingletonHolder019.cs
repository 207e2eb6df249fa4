using EnvDTE;
using EnvDTE80;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for parameter.Type.
    /// </summary>
    internal static class SingletonHolder019
    {
        public static CodeTypeRef GetParameterType(CodeParameter2 parameter)
        {
            return parameter.Type;
        }
    }
}
