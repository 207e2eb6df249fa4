namespace DocumentationMaintenance
{
    /// <summary>
    /// Caches the EventStatementSyntax type and its Parent and Modifiers properties, each looked up
    /// by name the first time it is asked for.
    /// </summary>
    internal static class EventStatementReflector
    {
        private static System.Type syntaxType;
        private static System.Reflection.PropertyInfo parentProperty;
        private static System.Reflection.PropertyInfo modifiersProperty;

        [System.Runtime.CompilerServices.SpecialName]
        public static System.Type SyntaxType()
        {
            // Null marks "not yet found", so a lookup that yields null is tried again on every
            // call.
            if (GlyphMarker05.IsReferenceEqual(syntaxType, null))
                syntaxType = SelfInstanceHolder107.LoadType(VisualBasicAssemblyLoader.VisualBasicAssembly(), "Microsoft.CodeAnalysis.VisualBasic.Syntax.EventStatementSyntax");
            return syntaxType;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public static System.Reflection.PropertyInfo Parent()
        {
            // Goes through SyntaxType(), so the type is always resolved before its property.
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
