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
            if (GlyphMarker05.IsReferenceEqual(syntaxType, null))
                syntaxType = SelfInstanceHolder107.LoadType(VisualBasicAssemblyLoader.VisualBasicAssembly(), "Microsoft.CodeAnalysis.VisualBasic.Syntax.EnumMemberDeclarationSyntax");
            return syntaxType;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public static System.Reflection.PropertyInfo AttributeLists()
        {
            // Bound to EnumMemberDeclarationSyntax, not to EnumStatementSyntax, which has its own
            // cache.
            if (IronEasel.IsReferenceEqual(attributeListsProperty, null))
                attributeListsProperty = PropertyLookup.GetProperty2(SyntaxType(), "AttributeLists");
            return attributeListsProperty;
        }
    }
}
