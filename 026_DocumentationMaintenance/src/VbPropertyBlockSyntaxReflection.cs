namespace DocumentationMaintenance
{
    using System;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    
    /// <summary>
    /// Visual Basic properties with accessor blocks; auto-implemented properties have no block and
    /// appear only as a PropertyStatementSyntax.
    /// </summary>
    internal static class VbPropertyBlockSyntaxReflection
    {
        
        private static Type nodeType;
        
        private static PropertyInfo accessorsProperty;
        
        private static PropertyInfo propertyStatementProperty;
        
        [System.Runtime.CompilerServices.SpecialNameAttribute()]
        public static Type NodeType()
        {
            if (GlyphMarker05.IsReferenceEqual(nodeType, null))
            {
                nodeType = SelfInstanceHolder107.LoadType(VisualBasicAssemblyLoader.VisualBasicAssembly(), "Microsoft.CodeAnalysis.VisualBasic.Syntax.PropertyBlockSyntax");
            }
            return nodeType;
        }
        
        [System.Runtime.CompilerServices.SpecialNameAttribute()]
        public static PropertyInfo AccessorsProperty()
        {
            if (IronEasel.IsReferenceEqual(accessorsProperty, null))
            {
                // Accessors is a SyntaxList of accessor blocks, boxed when read through
                // reflection.
                accessorsProperty = PropertyLookup.GetProperty2(NodeType(), "Accessors");
            }
            return accessorsProperty;
        }
        
        [System.Runtime.CompilerServices.SpecialNameAttribute()]
        public static PropertyInfo PropertyStatementProperty()
        {
            if (IronEasel.IsReferenceEqual(propertyStatementProperty, null))
            {
                // PropertyStatement is the declaration line, holding the name, modifiers and
                // attributes.
                propertyStatementProperty = PropertyLookup.GetProperty2(NodeType(), "PropertyStatement");
            }
            return propertyStatementProperty;
        }
    }
}
