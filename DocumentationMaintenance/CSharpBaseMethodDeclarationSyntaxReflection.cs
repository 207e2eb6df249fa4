/*
 * Looks up, by name through reflection, the C# syntax type for method-like declarations and its
 * Body, AttributeLists and Modifiers properties. Each accessor fills a private static field on its
 * first call and returns that field afterward. Every property accessor first goes through
 * NodeType(), which in turn asks CSharpSyntaxAssemblyLoader for the assembly. There is no locking,
 * so threads calling at the same time on first use may each run the lookup.
 */
namespace DocumentationMaintenance
{
    using System;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    
    internal static class CSharpBaseMethodDeclarationSyntaxReflection
    {
        
        /// <summary>
        /// Null until a lookup succeeds; a failed lookup is not remembered, so the next call
        /// searches again.
        /// </summary>
        private static Type nodeType;
        
        private static PropertyInfo bodyProperty;
        
        private static PropertyInfo attributeListsProperty;
        
        private static PropertyInfo modifiersProperty;
        
        [System.Runtime.CompilerServices.SpecialNameAttribute()]
        public static Type NodeType()
        {
            if (ReferenceEquals(nodeType, null))
            {
                nodeType = CSharpSyntaxAssemblyLoader.LoadCSharpAssembly().GetType("Microsoft.CodeAnalysis.CSharp.Syntax.BaseMethodDeclarationSyntax");
            }
            return nodeType;
        }
        
        [System.Runtime.CompilerServices.SpecialNameAttribute()]
        public static PropertyInfo BodyProperty()
        {
            if (ReferenceEquals(bodyProperty, null))
            {
                bodyProperty = NodeType().GetProperty("Body");
            }
            return bodyProperty;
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
        
        [System.Runtime.CompilerServices.SpecialNameAttribute()]
        public static PropertyInfo ModifiersProperty()
        {
            if (ReferenceEquals(modifiersProperty, null))
            {
                modifiersProperty = NodeType().GetProperty("Modifiers");
            }
            return modifiersProperty;
        }
    }
}
