namespace DocumentationMaintenance
{
    using System;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    
    /// <summary>
    /// Sub New blocks are not MethodBlockSyntax, so they need their own type and Statements handle.
    /// </summary>
    internal static class VbConstructorBlockSyntaxReflection
    {
        
        private static Type nodeType;
        
        private static PropertyInfo statementsProperty;
        
        [System.Runtime.CompilerServices.SpecialNameAttribute()]
        public static Type NodeType()
        {
            if (GlyphMarker05.IsReferenceEqual(nodeType, null))
            {
                nodeType = SelfInstanceHolder107.LoadType(VisualBasicAssemblyLoader.VisualBasicAssembly(), "Microsoft.CodeAnalysis.VisualBasic.Syntax.ConstructorBlockSyntax");
            }
            return nodeType;
        }
        
        [System.Runtime.CompilerServices.SpecialNameAttribute()]
        public static PropertyInfo StatementsProperty()
        {
            if (IronEasel.IsReferenceEqual(statementsProperty, null))
            {
                // An empty constructor body yields an empty list, not null.
                statementsProperty = PropertyLookup.GetProperty2(NodeType(), "Statements");
            }
            return statementsProperty;
        }
    }
}
