namespace DocumentationMaintenance
{
    using System;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    
    /// <summary>
    /// Handles for one accessor block, such as Get or Set, inside a Visual Basic property or event.
    /// </summary>
    internal static class VbAccessorBlockSyntaxReflection
    {
        
        private static Type nodeType;
        
        private static PropertyInfo statementsProperty;
        
        [System.Runtime.CompilerServices.SpecialNameAttribute()]
        public static Type NodeType()
        {
            if (GlyphMarker05.IsReferenceEqual(nodeType, null))
            {
                nodeType = SelfInstanceHolder107.LoadType(VisualBasicAssemblyLoader.VisualBasicAssembly(), "Microsoft.CodeAnalysis.VisualBasic.Syntax.AccessorBlockSyntax");
            }
            return nodeType;
        }
        
        [System.Runtime.CompilerServices.SpecialNameAttribute()]
        public static PropertyInfo StatementsProperty()
        {
            if (IronEasel.IsReferenceEqual(statementsProperty, null))
            {
                // Statements is the accessor body; an empty accessor yields an empty list, not
                // null.
                statementsProperty = PropertyLookup.GetProperty2(NodeType(), "Statements");
            }
            return statementsProperty;
        }
    }
}
