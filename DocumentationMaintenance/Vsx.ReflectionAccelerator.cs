/*
 * Looks up the Visual Basic EventStatementSyntax type by name through reflection, plus its Parent
 * and Modifiers properties, and caches each in a static field on first use. The property getters
 * call SyntaxType first, so they share its cached type.
 */
namespace DocumentationMaintenance
{
    internal static class EventStatementReflector
    {
        private static System.Type syntaxType;
        private static System.Reflection.PropertyInfo parentProperty;
        private static System.Reflection.PropertyInfo modifiersProperty;

        [System.Runtime.CompilerServices.SpecialName]
        public static System.Type SyntaxType()
        {
            // A null result from Assembly.GetType leaves the field empty, so the lookup repeats on
            // every call until it succeeds.
            if (ReferenceEquals(syntaxType, null))
                syntaxType = VisualBasicAssemblyLoader.VisualBasicAssembly().GetType("Microsoft.CodeAnalysis.VisualBasic.Syntax.EventStatementSyntax");
            return syntaxType;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public static System.Reflection.PropertyInfo Parent()
        {
            if (ReferenceEquals(parentProperty, null))
                parentProperty = SyntaxType().GetProperty("Parent");
            return parentProperty;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public static System.Reflection.PropertyInfo Modifiers()
        {
            if (ReferenceEquals(modifiersProperty, null))
                modifiersProperty = SyntaxType().GetProperty("Modifiers");
            return modifiersProperty;
        }
    }
}
