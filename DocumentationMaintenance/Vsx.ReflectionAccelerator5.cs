/*
 * Resolves the Visual Basic ThrowStatementSyntax type by name on first request and keeps it in a
 * static field; an unresolved name stays null and is searched again.
 */
namespace DocumentationMaintenance
{
    internal static class ThrowStatementReflector
    {
        private static System.Type syntaxType;

        [System.Runtime.CompilerServices.SpecialName]
        public static System.Type SyntaxType()
        {
            if (ReferenceEquals(syntaxType, null))
                syntaxType = VisualBasicAssemblyLoader.VisualBasicAssembly().GetType("Microsoft.CodeAnalysis.VisualBasic.Syntax.ThrowStatementSyntax");
            return syntaxType;
        }
    }
}
