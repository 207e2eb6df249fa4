namespace DocumentationMaintenance
{
    /// <summary>
    /// Caches CallStatementSyntax and its Invocation property.
    /// </summary>
    internal static class CallStatementReflector
    {
        private static System.Type syntaxType;
        private static System.Reflection.PropertyInfo invocationProperty;

        [System.Runtime.CompilerServices.SpecialName]
        public static System.Type SyntaxType()
        {
            if (GlyphMarker05.IsReferenceEqual(syntaxType, null))
                syntaxType = SelfInstanceHolder107.LoadType(VisualBasicAssemblyLoader.VisualBasicAssembly(), "Microsoft.CodeAnalysis.VisualBasic.Syntax.CallStatementSyntax");
            return syntaxType;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public static System.Reflection.PropertyInfo Invocation()
        {
            // Looked up on the type from SyntaxType(), so on a first call both caches fill in that
            // order.
            if (IronEasel.IsReferenceEqual(invocationProperty, null))
                invocationProperty = PropertyLookup.GetProperty2(SyntaxType(), "Invocation");
            return invocationProperty;
        }
    }
}
