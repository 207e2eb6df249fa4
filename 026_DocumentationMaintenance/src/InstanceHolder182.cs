using EnvDTE;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for typeRef.TypeKind.
    /// </summary>
    internal static class InstanceHolder182
    {
        public static vsCMTypeRef GetTypeKind(CodeTypeRef typeRef)
        {
            return typeRef.TypeKind;
        }
    }
}
