/*
 * Caches the reflected Visual Basic TypeStatementSyntax type and its AttributeLists property, each
 * found by name on first request and reused from a static field after that.
 */
namespace DocumentationMaintenance
{
    internal static class TypeStatementReflector
    {
        private static System.Type syntaxType;
        private static System.Reflection.PropertyInfo attributeListsProperty;

        [System.Runtime.CompilerServices.SpecialName]
        public static System.Type SyntaxType()
        {
            if (ReferenceEquals(syntaxType, null))
                syntaxType = VisualBasicAssemblyLoader.VisualBasicAssembly().GetType("Microsoft.CodeAnalysis.VisualBasic.Syntax.TypeStatementSyntax");
            return syntaxType;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public static System.Reflection.PropertyInfo AttributeLists()
        {
            if (ReferenceEquals(attributeListsProperty, null))
                attributeListsProperty = SyntaxType().GetProperty("AttributeLists");
            return attributeListsProperty;
        }
    }
}
