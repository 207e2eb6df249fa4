/*
 * Looks up the Visual Basic attribute list syntax type and its Attributes property by name,
 * keeping each in a static field after the first successful lookup; AttributesProperty() builds on
 * NodeType(), which builds on VisualBasicAssemblyLoader.
 */
namespace DocumentationMaintenance
{
    using System;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    
    internal static class VbAttributeListSyntaxReflection
    {
        
        private static Type nodeType;
        
        private static PropertyInfo attributesProperty;
        
        [System.Runtime.CompilerServices.SpecialNameAttribute()]
        public static Type NodeType()
        {
            if (ReferenceEquals(nodeType, null))
            {
                nodeType = VisualBasicAssemblyLoader.VisualBasicAssembly().GetType("Microsoft.CodeAnalysis.VisualBasic.Syntax.AttributeListSyntax");
            }
            return nodeType;
        }
        
        [System.Runtime.CompilerServices.SpecialNameAttribute()]
        public static PropertyInfo AttributesProperty()
        {
            if (ReferenceEquals(attributesProperty, null))
            {
                // A miss returns null and is not cached, so it is retried on each call.
                attributesProperty = NodeType().GetProperty("Attributes");
            }
            return attributesProperty;
        }
    }
}
