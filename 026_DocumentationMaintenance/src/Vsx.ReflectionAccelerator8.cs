namespace DocumentationMaintenance
{
    /// <summary>
    /// Caches TypeStatementSyntax and its AttributeLists property.
    /// </summary>
    internal static class TypeStatementReflector
    {
        private static System.Type syntaxType;
        private static System.Reflection.PropertyInfo attributeListsProperty;

        [System.Runtime.CompilerServices.SpecialName]
        public static System.Type SyntaxType()
        {
            if (GlyphMarker05.IsReferenceEqual(syntaxType, null))
                syntaxType = SelfInstanceHolder107.LoadType(VisualBasicAssemblyLoader.VisualBasicAssembly(), "Microsoft.CodeAnalysis.VisualBasic.Syntax.TypeStatementSyntax");
            return syntaxType;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public static System.Reflection.PropertyInfo AttributeLists()
        {
            // A PropertyInfo belongs to the type it was taken from, so this cache is kept apart
            // from the other AttributeLists fields.
            if (IronEasel.IsReferenceEqual(attributeListsProperty, null))
                attributeListsProperty = PropertyLookup.GetProperty2(SyntaxType(), "AttributeLists");
            return attributeListsProperty;
        }
    }
}
