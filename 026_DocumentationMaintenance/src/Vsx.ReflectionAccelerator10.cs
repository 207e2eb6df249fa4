namespace DocumentationMaintenance
{
    /// <summary>
    /// Caches DelegateStatementSyntax and its AttributeLists property.
    /// </summary>
    internal static class DelegateStatementReflector
    {
        private static System.Type syntaxType;
        private static System.Reflection.PropertyInfo attributeListsProperty;

        [System.Runtime.CompilerServices.SpecialName]
        public static System.Type SyntaxType()
        {
            if (GlyphMarker05.IsReferenceEqual(syntaxType, null))
                syntaxType = SelfInstanceHolder107.LoadType(VisualBasicAssemblyLoader.VisualBasicAssembly(), "Microsoft.CodeAnalysis.VisualBasic.Syntax.DelegateStatementSyntax");
            return syntaxType;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public static System.Reflection.PropertyInfo AttributeLists()
        {
            // Taken from the DelegateStatementSyntax type, not from the other classes that also
            // expose AttributeLists.
            if (IronEasel.IsReferenceEqual(attributeListsProperty, null))
                attributeListsProperty = PropertyLookup.GetProperty2(SyntaxType(), "AttributeLists");
            return attributeListsProperty;
        }
    }
}
