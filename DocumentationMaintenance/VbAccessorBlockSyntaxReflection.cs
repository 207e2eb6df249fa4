/*
 * Resolves the Visual Basic accessor block syntax type and its Statements property by reflection,
 * using the assembly from VisualBasicAssemblyLoader and caching each result in a static field once
 * found. StatementsProperty() requires NodeType() first.
 */
namespace DocumentationMaintenance
{
    using System;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    
    internal static class VbAccessorBlockSyntaxReflection
    {
        
        private static Type nodeType;
        
        private static PropertyInfo statementsProperty;
        
        [System.Runtime.CompilerServices.SpecialNameAttribute()]
        public static Type NodeType()
        {
            if (ReferenceEquals(nodeType, null))
            {
                nodeType = VisualBasicAssemblyLoader.VisualBasicAssembly().GetType("Microsoft.CodeAnalysis.VisualBasic.Syntax.AccessorBlockSyntax");
            }
            return nodeType;
        }
        
        [System.Runtime.CompilerServices.SpecialNameAttribute()]
        public static PropertyInfo StatementsProperty()
        {
            if (ReferenceEquals(statementsProperty, null))
            {
                // GetProperty with only a name also finds public properties inherited from base
                // classes, and returns null if none matches.
                statementsProperty = NodeType().GetProperty("Statements");
            }
            return statementsProperty;
        }
    }
}
