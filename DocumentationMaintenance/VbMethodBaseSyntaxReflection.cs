/*
 * Resolves by reflection the Visual Basic syntax base type for method-like statements plus its
 * Parent and AttributeLists properties. Each accessor caches its result in a static field on first
 * success, and both property accessors depend on NodeType(), which depends on
 * VisualBasicAssemblyLoader.
 */
namespace DocumentationMaintenance
{
    using System;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    
    internal static class VbMethodBaseSyntaxReflection
    {
        
        private static Type nodeType;
        
        private static PropertyInfo parentProperty;
        
        private static PropertyInfo attributeListsProperty;
        
        [System.Runtime.CompilerServices.SpecialNameAttribute()]
        public static Type NodeType()
        {
            if (ReferenceEquals(nodeType, null))
            {
                nodeType = VisualBasicAssemblyLoader.VisualBasicAssembly().GetType("Microsoft.CodeAnalysis.VisualBasic.Syntax.MethodBaseSyntax");
            }
            return nodeType;
        }
        
        [System.Runtime.CompilerServices.SpecialNameAttribute()]
        public static PropertyInfo ParentProperty()
        {
            if (ReferenceEquals(parentProperty, null))
            {
                // GetProperty with only a name searches public instance and static properties,
                // inherited ones included, so a Parent declared on a base node class is still
                // found.
                parentProperty = NodeType().GetProperty("Parent");
            }
            return parentProperty;
        }
        
        [System.Runtime.CompilerServices.SpecialNameAttribute()]
        public static PropertyInfo AttributeListsProperty()
        {
            if (ReferenceEquals(attributeListsProperty, null))
            {
                attributeListsProperty = NodeType().GetProperty("AttributeLists");
            }
            return attributeListsProperty;
        }
    }
}
