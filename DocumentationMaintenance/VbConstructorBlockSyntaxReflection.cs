/*
 * Resolves the Visual Basic constructor block syntax type and its Statements property through
 * reflection on the assembly from VisualBasicAssemblyLoader, caching each in a static field after
 * its first successful lookup.
 */
namespace DocumentationMaintenance
{
    using System;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    
    internal static class VbConstructorBlockSyntaxReflection
    {
        
        private static Type nodeType;
        
        private static PropertyInfo statementsProperty;
        
        [System.Runtime.CompilerServices.SpecialNameAttribute()]
        public static Type NodeType()
        {
            if (ReferenceEquals(nodeType, null))
            {
                nodeType = VisualBasicAssemblyLoader.VisualBasicAssembly().GetType("Microsoft.CodeAnalysis.VisualBasic.Syntax.ConstructorBlockSyntax");
            }
            return nodeType;
        }
        
        [System.Runtime.CompilerServices.SpecialNameAttribute()]
        public static PropertyInfo StatementsProperty()
        {
            if (ReferenceEquals(statementsProperty, null))
            {
                // Public properties declared on base classes count too; a missing name gives null,
                // which stays uncached.
                statementsProperty = NodeType().GetProperty("Statements");
            }
            return statementsProperty;
        }
    }
}
