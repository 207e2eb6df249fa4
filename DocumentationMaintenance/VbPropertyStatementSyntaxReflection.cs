/*
 * Gives reflective access to the Visual Basic property statement syntax type and its Parent and
 * Modifiers properties, each found by name once and then returned from a static field. Both
 * property accessors require NodeType(), which requires VisualBasicAssemblyLoader.
 */
namespace DocumentationMaintenance
{
    using System;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    
    internal static class VbPropertyStatementSyntaxReflection
    {
        
        private static Type nodeType;
        
        private static PropertyInfo parentProperty;
        
        private static PropertyInfo modifiersProperty;
        
        [System.Runtime.CompilerServices.SpecialNameAttribute()]
        public static Type NodeType()
        {
            if (ReferenceEquals(nodeType, null))
            {
                nodeType = VisualBasicAssemblyLoader.VisualBasicAssembly().GetType("Microsoft.CodeAnalysis.VisualBasic.Syntax.PropertyStatementSyntax");
            }
            return nodeType;
        }
        
        [System.Runtime.CompilerServices.SpecialNameAttribute()]
        public static PropertyInfo ParentProperty()
        {
            if (ReferenceEquals(parentProperty, null))
            {
                // Parent is matched among inherited public properties as well, since GetProperty
                // by name alone searches the base classes.
                parentProperty = NodeType().GetProperty("Parent");
            }
            return parentProperty;
        }
        
        [System.Runtime.CompilerServices.SpecialNameAttribute()]
        public static PropertyInfo ModifiersProperty()
        {
            if (ReferenceEquals(modifiersProperty, null))
            {
                // A failed lookup leaves the field null and is retried on the next call.
                modifiersProperty = NodeType().GetProperty("Modifiers");
            }
            return modifiersProperty;
        }
    }
}
