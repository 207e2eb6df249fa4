namespace DocumentationMaintenance
{
    using System;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    
    /// <summary>
    /// The Event declaration line (Visual Basic), read by reflection like its siblings.
    /// </summary>
    internal static class VbEventStatementSyntaxReflection
    {
        
        private static Type nodeType;
        
        private static PropertyInfo parentProperty;
        
        private static PropertyInfo modifiersProperty;
        
        [System.Runtime.CompilerServices.SpecialNameAttribute()]
        public static Type NodeType()
        {
            if (GlyphMarker05.IsReferenceEqual(nodeType, null))
            {
                nodeType = SelfInstanceHolder107.LoadType(VisualBasicAssemblyLoader.VisualBasicAssembly(), "Microsoft.CodeAnalysis.VisualBasic.Syntax.EventStatementSyntax");
            }
            return nodeType;
        }
        
        [System.Runtime.CompilerServices.SpecialNameAttribute()]
        public static PropertyInfo ParentProperty()
        {
            if (IronEasel.IsReferenceEqual(parentProperty, null))
            {
                parentProperty = PropertyLookup.GetProperty2(NodeType(), "Parent");
            }
            return parentProperty;
        }
        
        [System.Runtime.CompilerServices.SpecialNameAttribute()]
        public static PropertyInfo ModifiersProperty()
        {
            if (IronEasel.IsReferenceEqual(modifiersProperty, null))
            {
                modifiersProperty = PropertyLookup.GetProperty2(NodeType(), "Modifiers");
            }
            return modifiersProperty;
        }
    }
}
