/*
 * Finds FieldDeclarationSyntax in the Visual Basic assembly by full name and keeps it and its
 * AttributeLists property in static fields, each set on first use; a first call to
 * AttributeLists() fills both, type then property.
 */
namespace DocumentationMaintenance
{
    /// <summary>
    /// Caches FieldDeclarationSyntax and its AttributeLists property.
    /// </summary>
    internal static class FieldDeclarationReflector
    {
        private static System.Type syntaxType;
        /// <summary>
        /// Stays null until AttributeLists() finds the property; after that each call returns this
        /// same PropertyInfo.
        /// </summary>
        private static System.Reflection.PropertyInfo attributeListsProperty;

        [System.Runtime.CompilerServices.SpecialName]
        public static System.Type SyntaxType()
        {
            if (ReferenceEquals(syntaxType, null))
                syntaxType = VisualBasicAssemblyLoader.VisualBasicAssembly().GetType("Microsoft.CodeAnalysis.VisualBasic.Syntax.FieldDeclarationSyntax");
            return syntaxType;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public static System.Reflection.PropertyInfo AttributeLists()
        {
            // Looked up on FieldDeclarationSyntax only; the other AttributeLists caches stay
            // separate.
            if (ReferenceEquals(attributeListsProperty, null))
                attributeListsProperty = SyntaxType().GetProperty("AttributeLists");
            return attributeListsProperty;
        }
    }
}
