/*
 * Looks up the Visual Basic MethodStatementSyntax type and its Parent and Modifiers properties by
 * reflection, storing each in a static field the first time so later calls return the cached
 * object.
 */
namespace DocumentationMaintenance
{
    internal static class MethodStatementReflector
    {
        private static System.Type syntaxType;
        private static System.Reflection.PropertyInfo parentProperty;
        private static System.Reflection.PropertyInfo modifiersProperty;

        [System.Runtime.CompilerServices.SpecialName]
        public static System.Type SyntaxType()
        {
            // Caching keys only on null: a type name that does not resolve leaves the field null,
            // and every call repeats the assembly search.
            if (ReferenceEquals(syntaxType, null))
                syntaxType = VisualBasicAssemblyLoader.VisualBasicAssembly().GetType("Microsoft.CodeAnalysis.VisualBasic.Syntax.MethodStatementSyntax");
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
