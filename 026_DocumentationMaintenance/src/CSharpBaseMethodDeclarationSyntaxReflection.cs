namespace DocumentationMaintenance
{
    using System;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    
    /// <summary>
    /// Covers methods, constructors, destructors and operators, since all share this base syntax
    /// type.
    /// </summary>
    internal static class CSharpBaseMethodDeclarationSyntaxReflection
    {
        
        private static Type nodeType;
        
        private static PropertyInfo bodyProperty;
        
        private static PropertyInfo attributeListsProperty;
        
        private static PropertyInfo modifiersProperty;
        
        [System.Runtime.CompilerServices.SpecialNameAttribute()]
        public static Type NodeType()
        {
            if (GlyphMarker05.IsReferenceEqual(nodeType, null))
            {
                nodeType = SelfInstanceHolder107.LoadType(CSharpSyntaxAssemblyLoader.LoadCSharpAssembly(), "Microsoft.CodeAnalysis.CSharp.Syntax.BaseMethodDeclarationSyntax");
            }
            return nodeType;
        }
        
        [System.Runtime.CompilerServices.SpecialNameAttribute()]
        public static PropertyInfo BodyProperty()
        {
            if (IronEasel.IsReferenceEqual(bodyProperty, null))
            {
                // Body is null for members without a block body, such as abstract, extern or
                // expression-bodied ones, so callers must test for it.
                bodyProperty = PropertyLookup.GetProperty2(NodeType(), "Body");
            }
            return bodyProperty;
        }
        
        [System.Runtime.CompilerServices.SpecialNameAttribute()]
        public static PropertyInfo AttributeListsProperty()
        {
            if (IronEasel.IsReferenceEqual(attributeListsProperty, null))
            {
                attributeListsProperty = PropertyLookup.GetProperty2(NodeType(), "AttributeLists");
            }
            return attributeListsProperty;
        }
        
        [System.Runtime.CompilerServices.SpecialNameAttribute()]
        public static PropertyInfo ModifiersProperty()
        {
            if (IronEasel.IsReferenceEqual(modifiersProperty, null))
            {
                // Modifiers is a SyntaxTokenList struct, so reading it through reflection returns
                // a boxed copy.
                modifiersProperty = PropertyLookup.GetProperty2(NodeType(), "Modifiers");
            }
            return modifiersProperty;
        }
    }
}
