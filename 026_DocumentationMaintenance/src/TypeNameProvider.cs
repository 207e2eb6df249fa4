using EnvDTE;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for typeRef.AsFullName; GetAsString for typeRef.AsString.
    /// </summary>
    internal static class TypeNameProvider
    {
        public static string GetFullName(CodeTypeRef typeRef)
        {
            return typeRef.AsFullName;
        }

        public static string GetAsString(CodeTypeRef typeRef)
        {
            return typeRef.AsString;
        }
    }
}
