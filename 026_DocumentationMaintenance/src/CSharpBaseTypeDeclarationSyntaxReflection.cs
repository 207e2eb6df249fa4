namespace DocumentationMaintenance
{
    using System;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    
    /// <summary>
    /// Shared base of class, struct, interface and enum declarations, so one set of handles serves
    /// all four.
    /// </summary>
    internal static class CSharpBaseTypeDeclarationSyntaxReflection
    {
        
        private static Type nodeType;
        
        private static PropertyInfo openBraceTokenProperty;
        
        private static PropertyInfo attributeListsProperty;
        
        [System.Runtime.CompilerServices.SpecialNameAttribute()]
        public static Type NodeType()
        {
            if (GlyphMarker05.IsReferenceEqual(nodeType, null))
            {
                nodeType = SelfInstanceHolder107.LoadType(CSharpSyntaxAssemblyLoader.LoadCSharpAssembly(), "Microsoft.CodeAnalysis.CSharp.Syntax.BaseTypeDeclarationSyntax");
            }
            return nodeType;
        }
        
        [System.Runtime.CompilerServices.SpecialNameAttribute()]
        public static PropertyInfo OpenBraceTokenProperty()
        {
            if (IronEasel.IsReferenceEqual(openBraceTokenProperty, null))
            {
                // In incomplete source the brace can be a missing token of zero width, so its
                // position is not always a real character.
                openBraceTokenProperty = PropertyLookup.GetProperty2(NodeType(), "OpenBraceToken");
            }
            return openBraceTokenProperty;
        }
        
        [System.Runtime.CompilerServices.SpecialNameAttribute()]
        public static PropertyInfo AttributeListsProperty()
        {
            if (IronEasel.IsReferenceEqual(attributeListsProperty, null))
            {
                // AttributeLists is a struct list and comes back boxed; an undecorated type gives
                // an empty list, not null.
                attributeListsProperty = PropertyLookup.GetProperty2(NodeType(), "AttributeLists");
            }
            return attributeListsProperty;
        }
    }
}
