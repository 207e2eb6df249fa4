/*
 * Caches the reflected Visual Basic DelegateStatementSyntax type and its AttributeLists property
 * in static fields, each filled on its first request.
 */
namespace DocumentationMaintenance
{
    internal static class DelegateStatementReflector
    {
        private static System.Type syntaxType;
        private static System.Reflection.PropertyInfo attributeListsProperty;

        [System.Runtime.CompilerServices.SpecialName]
        public static System.Type SyntaxType()
        {
            // ReferenceEquals compares against null without going through the equality operators
            // that System.Type overloads; a failed lookup stays null and is retried on the next
            // call.
            if (ReferenceEquals(syntaxType, null))
                syntaxType = VisualBasicAssemblyLoader.VisualBasicAssembly().GetType("Microsoft.CodeAnalysis.VisualBasic.Syntax.DelegateStatementSyntax");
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
