/*
 * Finds the Visual Basic AccessorStatementSyntax type by name the first time it is asked for and
 * caches it statically; no properties of it are looked up here.
 */
namespace DocumentationMaintenance
{
    internal static class AccessorStatementReflector
    {
        private static System.Type syntaxType;

        [System.Runtime.CompilerServices.SpecialName]
        public static System.Type SyntaxType()
        {
            if (ReferenceEquals(syntaxType, null))
                syntaxType = VisualBasicAssemblyLoader.VisualBasicAssembly().GetType("Microsoft.CodeAnalysis.VisualBasic.Syntax.AccessorStatementSyntax");
            return syntaxType;
        }
    }
}
