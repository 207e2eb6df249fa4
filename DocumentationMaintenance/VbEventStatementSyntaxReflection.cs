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
            if (ReferenceEquals(nodeType, null))
            {
                nodeType = VisualBasicAssemblyLoader.VisualBasicAssembly().GetType("Microsoft.CodeAnalysis.VisualBasic.Syntax.EventStatementSyntax");
            }
            return nodeType;
        }
        
        [System.Runtime.CompilerServices.SpecialNameAttribute()]
        public static PropertyInfo ParentProperty()
        {
            if (ReferenceEquals(parentProperty, null))
            {
                parentProperty = NodeType().GetProperty("Parent");
            }
            return parentProperty;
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
