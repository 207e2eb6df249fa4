/*
 * Finds EnumMemberDeclarationSyntax in the Visual Basic assembly by full name and keeps it and its
 * AttributeLists property in static fields filled on first use; AttributeLists() calls
 * SyntaxType() first, so the type resolves before the property.
 */
namespace DocumentationMaintenance
{
    /// <summary>
    /// Caches EnumMemberDeclarationSyntax and its AttributeLists property.
    /// </summary>
    internal static class EnumMemberDeclarationReflector
    {
        private static System.Type syntaxType;
        private static System.Reflection.PropertyInfo attributeListsProperty;

        [System.Runtime.CompilerServices.SpecialName]
        public static System.Type SyntaxType()
        {
            // The name is matched exactly, namespace included; a mismatch gives null and the
            // lookup repeats next call.
            if (ReferenceEquals(syntaxType, null))
                syntaxType = VisualBasicAssemblyLoader.VisualBasicAssembly().GetType("Microsoft.CodeAnalysis.VisualBasic.Syntax.EnumMemberDeclarationSyntax");
            return syntaxType;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public static System.Reflection.PropertyInfo AttributeLists()
        {
            // Bound to EnumMemberDeclarationSyntax, not to EnumStatementSyntax, which has its own
            // cache.
            if (ReferenceEquals(attributeListsProperty, null))
                attributeListsProperty = SyntaxType().GetProperty("AttributeLists");
            return attributeListsProperty;
        }
    }
}
