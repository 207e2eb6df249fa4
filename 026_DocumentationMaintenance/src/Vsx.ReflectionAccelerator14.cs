namespace DocumentationMaintenance
{
    /// <summary>
    /// Caches FieldDeclarationSyntax and its AttributeLists property.
    /// </summary>
    internal static class FieldDeclarationReflector
    {
        private static System.Type syntaxType;
        private static System.Reflection.PropertyInfo attributeListsProperty;

        [System.Runtime.CompilerServices.SpecialName]
        public static System.Type SyntaxType()
        {
            if (GlyphMarker05.IsReferenceEqual(syntaxType, null))
                syntaxType = SelfInstanceHolder107.LoadType(VisualBasicAssemblyLoader.VisualBasicAssembly(), "Microsoft.CodeAnalysis.VisualBasic.Syntax.FieldDeclarationSyntax");
            return syntaxType;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public static System.Reflection.PropertyInfo AttributeLists()
        {
            // Looked up on FieldDeclarationSyntax only; the other AttributeLists caches stay
            // separate.
            if (IronEasel.IsReferenceEqual(attributeListsProperty, null))
                attributeListsProperty = PropertyLookup.GetProperty2(SyntaxType(), "AttributeLists");
            return attributeListsProperty;
        }
    }
}
