/*
 * Lazily resolves the Visual Basic EnumStatementSyntax type and its AttributeLists property by
 * name, keeping each in a static field so reflection runs once per successful lookup.
 */
namespace DocumentationMaintenance
{
    internal static class EnumStatementReflector
    {
        private static System.Type syntaxType;
        private static System.Reflection.PropertyInfo attributeListsProperty;

        [System.Runtime.CompilerServices.SpecialName]
        public static System.Type SyntaxType()
        {
            if (ReferenceEquals(syntaxType, null))
                syntaxType = VisualBasicAssemblyLoader.VisualBasicAssembly().GetType("Microsoft.CodeAnalysis.VisualBasic.Syntax.EnumStatementSyntax");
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
