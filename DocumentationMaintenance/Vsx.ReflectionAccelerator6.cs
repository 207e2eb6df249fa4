/*
 * Reflects the Visual Basic TypeBlockSyntax type and its Begin and Members properties, storing
 * each in a static field on first lookup. Both property getters go through SyntaxType, so they
 * share one cached type.
 */
namespace DocumentationMaintenance
{
    internal static class TypeBlockReflector
    {
        private static System.Type syntaxType;
        private static System.Reflection.PropertyInfo beginProperty;
        private static System.Reflection.PropertyInfo membersProperty;

        [System.Runtime.CompilerServices.SpecialName]
        public static System.Type SyntaxType()
        {
            if (ReferenceEquals(syntaxType, null))
                syntaxType = VisualBasicAssemblyLoader.VisualBasicAssembly().GetType("Microsoft.CodeAnalysis.VisualBasic.Syntax.TypeBlockSyntax");
            return syntaxType;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public static System.Reflection.PropertyInfo Begin()
        {
            if (ReferenceEquals(beginProperty, null))
                beginProperty = SyntaxType().GetProperty("Begin");
            return beginProperty;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public static System.Reflection.PropertyInfo Members()
        {
            if (ReferenceEquals(membersProperty, null))
                membersProperty = SyntaxType().GetProperty("Members");
            return membersProperty;
        }
    }
}
