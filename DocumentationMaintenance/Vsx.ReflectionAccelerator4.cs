/*
 * Caches the reflected Visual Basic CallStatementSyntax type and its Invocation property in static
 * fields, each filled on its first request and reused afterwards.
 */
namespace DocumentationMaintenance
{
    internal static class CallStatementReflector
    {
        private static System.Type syntaxType;
        private static System.Reflection.PropertyInfo invocationProperty;

        [System.Runtime.CompilerServices.SpecialName]
        public static System.Type SyntaxType()
        {
            if (ReferenceEquals(syntaxType, null))
                syntaxType = VisualBasicAssemblyLoader.VisualBasicAssembly().GetType("Microsoft.CodeAnalysis.VisualBasic.Syntax.CallStatementSyntax");
            return syntaxType;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public static System.Reflection.PropertyInfo Invocation()
        {
            if (ReferenceEquals(invocationProperty, null))
                invocationProperty = SyntaxType().GetProperty("Invocation");
            return invocationProperty;
        }
    }
}
