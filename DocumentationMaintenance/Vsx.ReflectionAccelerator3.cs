/*
 * Resolves the Visual Basic ObjectCreationExpressionSyntax type and its Type and ArgumentList
 * properties through reflection, holding each in a static field once found. Each property getter
 * obtains the type through SyntaxType, so the type is resolved before either property lookup.
 */
namespace DocumentationMaintenance
{
    internal static class ObjectCreationReflector
    {
        private static System.Type syntaxType;
        private static System.Reflection.PropertyInfo typeProperty;
        private static System.Reflection.PropertyInfo argumentListProperty;

        [System.Runtime.CompilerServices.SpecialName]
        public static System.Type SyntaxType()
        {
            if (ReferenceEquals(syntaxType, null))
                syntaxType = VisualBasicAssemblyLoader.VisualBasicAssembly().GetType("Microsoft.CodeAnalysis.VisualBasic.Syntax.ObjectCreationExpressionSyntax");
            return syntaxType;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public static System.Reflection.PropertyInfo Type()
        {
            if (ReferenceEquals(typeProperty, null))
                typeProperty = SyntaxType().GetProperty("Type");
            return typeProperty;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public static System.Reflection.PropertyInfo ArgumentList()
        {
            if (ReferenceEquals(argumentListProperty, null))
                argumentListProperty = SyntaxType().GetProperty("ArgumentList");
            return argumentListProperty;
        }
    }
}
