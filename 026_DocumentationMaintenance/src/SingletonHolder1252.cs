using EnvDTE;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for typeRef.ElementType; GetCodeType for typeRef.CodeType.
    /// </summary>
    internal static class SingletonHolder1252
    {
        public static CodeTypeRef GetElementType(CodeTypeRef typeRef)
        {
            return typeRef.ElementType;
        }

        public static CodeType GetCodeType(CodeTypeRef typeRef)
        {
            return typeRef.CodeType;
        }
    }
}
