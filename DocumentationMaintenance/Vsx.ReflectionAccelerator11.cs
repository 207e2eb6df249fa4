/*
 * Caches the reflected Visual Basic NamespaceBlockSyntax type and its NamespaceStatement property,
 * resolving each lazily the first time it is requested.
 */
namespace DocumentationMaintenance
{
    internal static class NamespaceBlockReflector
    {
        private static System.Type syntaxType;
        private static System.Reflection.PropertyInfo namespaceStatementProperty;

        [System.Runtime.CompilerServices.SpecialName]
        public static System.Type SyntaxType()
        {
            if (ReferenceEquals(syntaxType, null))
                syntaxType = VisualBasicAssemblyLoader.VisualBasicAssembly().GetType("Microsoft.CodeAnalysis.VisualBasic.Syntax.NamespaceBlockSyntax");
            return syntaxType;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public static System.Reflection.PropertyInfo NamespaceStatement()
        {
            if (ReferenceEquals(namespaceStatementProperty, null))
                namespaceStatementProperty = SyntaxType().GetProperty("NamespaceStatement");
            return namespaceStatementProperty;
        }
    }
}
