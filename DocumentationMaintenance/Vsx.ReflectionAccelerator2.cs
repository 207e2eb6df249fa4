/*
 * Lazily reflects the Visual Basic ArgumentListSyntax type and its Arguments property, keeping
 * both in static fields shared by all callers.
 */
namespace DocumentationMaintenance
{
    internal static class ArgumentListReflector
    {
        private static System.Type syntaxType;
        private static System.Reflection.PropertyInfo argumentsProperty;

        [System.Runtime.CompilerServices.SpecialName]
        public static System.Type SyntaxType()
        {
            if (ReferenceEquals(syntaxType, null))
                syntaxType = VisualBasicAssemblyLoader.VisualBasicAssembly().GetType("Microsoft.CodeAnalysis.VisualBasic.Syntax.ArgumentListSyntax");
            return syntaxType;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public static System.Reflection.PropertyInfo Arguments()
        {
            if (ReferenceEquals(argumentsProperty, null))
                argumentsProperty = SyntaxType().GetProperty("Arguments");
            return argumentsProperty;
        }
    }
}
