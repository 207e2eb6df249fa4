/*
 * Finds NamespaceStatementSyntax in the Visual Basic assembly by full name and keeps it and its
 * Name property in static fields filled on first use; Name() calls SyntaxType() first, so the type
 * resolves before the property.
 */
namespace DocumentationMaintenance
{
    /// <summary>
    /// Caches NamespaceStatementSyntax and its Name property.
    /// </summary>
    internal static class NamespaceStatementReflector
    {
        private static System.Type syntaxType;
        private static System.Reflection.PropertyInfo nameProperty;

        [System.Runtime.CompilerServices.SpecialName]
        public static System.Type SyntaxType()
        {
            // Assembly.GetType yields null for an unknown name, so the lookup then repeats each
            // call.
            if (ReferenceEquals(syntaxType, null))
                syntaxType = VisualBasicAssemblyLoader.VisualBasicAssembly().GetType("Microsoft.CodeAnalysis.VisualBasic.Syntax.NamespaceStatementSyntax");
            return syntaxType;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public static System.Reflection.PropertyInfo Name()
        {
            // Read from the node returned by NamespaceBlockReflector's NamespaceStatement
            // property.
            if (ReferenceEquals(nameProperty, null))
                nameProperty = SyntaxType().GetProperty("Name");
            return nameProperty;
        }
    }
}
