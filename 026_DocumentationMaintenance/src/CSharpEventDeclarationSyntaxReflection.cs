namespace DocumentationMaintenance
{
    using System;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    
    /// <summary>
    /// Covers events declared with add and remove accessors; field-like events parse as
    /// EventFieldDeclarationSyntax and do not match this type.
    /// </summary>
    internal static class CSharpEventDeclarationSyntaxReflection
    {
        
        private static Type nodeType;
        
        private static PropertyInfo modifiersProperty;
        
        [System.Runtime.CompilerServices.SpecialNameAttribute()]
        public static Type NodeType()
        {
            if (GlyphMarker05.IsReferenceEqual(nodeType, null))
            {
                nodeType = SelfInstanceHolder107.LoadType(CSharpSyntaxAssemblyLoader.LoadCSharpAssembly(), "Microsoft.CodeAnalysis.CSharp.Syntax.EventDeclarationSyntax");
            }
            return nodeType;
        }
        
        [System.Runtime.CompilerServices.SpecialNameAttribute()]
        public static PropertyInfo ModifiersProperty()
        {
            if (IronEasel.IsReferenceEqual(modifiersProperty, null))
            {
                // Modifiers is a token list struct and comes back boxed.
                modifiersProperty = PropertyLookup.GetProperty2(NodeType(), "Modifiers");
            }
            return modifiersProperty;
        }
    }
}
