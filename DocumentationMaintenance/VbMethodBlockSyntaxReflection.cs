/*
 * Looks up the Visual Basic method block syntax type and its SubOrFunctionStatement and Statements
 * properties by name. Results are kept in static fields once found, so reflection runs only until
 * each lookup succeeds; the two property accessors resolve through NodeType(), which resolves
 * through VisualBasicAssemblyLoader.
 */
namespace DocumentationMaintenance
{
    using System;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    
    internal static class VbMethodBlockSyntaxReflection
    {
        
        private static Type nodeType;
        
        private static PropertyInfo subOrFunctionStatementProperty;
        
        private static PropertyInfo statementsProperty;
        
        [System.Runtime.CompilerServices.SpecialNameAttribute()]
        public static Type NodeType()
        {
            if (ReferenceEquals(nodeType, null))
            {
                nodeType = VisualBasicAssemblyLoader.VisualBasicAssembly().GetType("Microsoft.CodeAnalysis.VisualBasic.Syntax.MethodBlockSyntax");
            }
            return nodeType;
        }
        
        [System.Runtime.CompilerServices.SpecialNameAttribute()]
        public static PropertyInfo SubOrFunctionStatementProperty()
        {
            if (ReferenceEquals(subOrFunctionStatementProperty, null))
            {
                // Returns null if the type exposes no such public property; callers receive that
                // null unchanged.
                subOrFunctionStatementProperty = NodeType().GetProperty("SubOrFunctionStatement");
            }
            return subOrFunctionStatementProperty;
        }
        
        [System.Runtime.CompilerServices.SpecialNameAttribute()]
        public static PropertyInfo StatementsProperty()
        {
            if (ReferenceEquals(statementsProperty, null))
            {
                // A null NodeType() makes this call throw NullReferenceException.
                statementsProperty = NodeType().GetProperty("Statements");
            }
            return statementsProperty;
        }
    }
}
