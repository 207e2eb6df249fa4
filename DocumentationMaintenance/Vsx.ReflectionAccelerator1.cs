/*
 * Resolves the Visual Basic EventBlockSyntax type by name and its Accessors and EventStatement
 * properties, caching each in a static field after the first lookup so the reflection search is
 * not repeated.
 */
namespace DocumentationMaintenance
{
    internal static class EventBlockReflector
    {
        private static System.Type syntaxType;
        private static System.Reflection.PropertyInfo accessorsProperty;
        private static System.Reflection.PropertyInfo eventStatementProperty;

        [System.Runtime.CompilerServices.SpecialName]
        public static System.Type SyntaxType()
        {
            if (ReferenceEquals(syntaxType, null))
                syntaxType = VisualBasicAssemblyLoader.VisualBasicAssembly().GetType("Microsoft.CodeAnalysis.VisualBasic.Syntax.EventBlockSyntax");
            return syntaxType;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public static System.Reflection.PropertyInfo Accessors()
        {
            if (ReferenceEquals(accessorsProperty, null))
                accessorsProperty = SyntaxType().GetProperty("Accessors");
            return accessorsProperty;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public static System.Reflection.PropertyInfo EventStatement()
        {
            if (ReferenceEquals(eventStatementProperty, null))
                eventStatementProperty = SyntaxType().GetProperty("EventStatement");
            return eventStatementProperty;
        }
    }
}
