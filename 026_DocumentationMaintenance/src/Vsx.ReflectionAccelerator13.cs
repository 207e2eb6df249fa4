namespace DocumentationMaintenance
{
    /// <summary>
    /// Caches MethodStatementSyntax with Parent and Modifiers, the same pair as
    /// EventStatementReflector but taken from a different type.
    /// </summary>
    internal static class MethodStatementReflector
    {
        private static System.Type syntaxType;
        private static System.Reflection.PropertyInfo parentProperty;
        private static System.Reflection.PropertyInfo modifiersProperty;

        [System.Runtime.CompilerServices.SpecialName]
        public static System.Type SyntaxType()
        {
            if (GlyphMarker05.IsReferenceEqual(syntaxType, null))
                syntaxType = SelfInstanceHolder107.LoadType(VisualBasicAssemblyLoader.VisualBasicAssembly(), "Microsoft.CodeAnalysis.VisualBasic.Syntax.MethodStatementSyntax");
            return syntaxType;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public static System.Reflection.PropertyInfo Parent()
        {
            // Uses its own field because a PropertyInfo from EventStatementSyntax belongs to that
            // type.
            if (IronEasel.IsReferenceEqual(parentProperty, null))
                parentProperty = PropertyLookup.GetProperty2(SyntaxType(), "Parent");
            return parentProperty;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public static System.Reflection.PropertyInfo Modifiers()
        {
            if (IronEasel.IsReferenceEqual(modifiersProperty, null))
                modifiersProperty = PropertyLookup.GetProperty2(SyntaxType(), "Modifiers");
            return modifiersProperty;
        }
    }
}
