namespace DocumentationMaintenance
{
    /// <summary>
    /// Holds ArgumentListSyntax and its Arguments property, both resolved from the loaded Visual
    /// Basic assembly on first request.
    /// </summary>
    internal static class ArgumentListReflector
    {
        private static System.Type syntaxType;
        private static System.Reflection.PropertyInfo argumentsProperty;

        [System.Runtime.CompilerServices.SpecialName]
        public static System.Type SyntaxType()
        {
            if (GlyphMarker05.IsReferenceEqual(syntaxType, null))
                syntaxType = SelfInstanceHolder107.LoadType(VisualBasicAssemblyLoader.VisualBasicAssembly(), "Microsoft.CodeAnalysis.VisualBasic.Syntax.ArgumentListSyntax");
            return syntaxType;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public static System.Reflection.PropertyInfo Arguments()
        {
            // A null result is stored as null and sought again on the next call.
            if (IronEasel.IsReferenceEqual(argumentsProperty, null))
                argumentsProperty = PropertyLookup.GetProperty2(SyntaxType(), "Arguments");
            return argumentsProperty;
        }
    }
}
