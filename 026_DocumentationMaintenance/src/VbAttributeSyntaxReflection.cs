namespace DocumentationMaintenance
{
    using System;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    
    /// <summary>
    /// A single Visual Basic attribute within an attribute list.
    /// </summary>
    internal static class VbAttributeSyntaxReflection
    {
        
        private static Type nodeType;
        
        private static PropertyInfo nameProperty;
        
        private static PropertyInfo argumentListProperty;
        
        [System.Runtime.CompilerServices.SpecialNameAttribute()]
        public static Type NodeType()
        {
            if (GlyphMarker05.IsReferenceEqual(nodeType, null))
            {
                nodeType = SelfInstanceHolder107.LoadType(VisualBasicAssemblyLoader.VisualBasicAssembly(), "Microsoft.CodeAnalysis.VisualBasic.Syntax.AttributeSyntax");
            }
            return nodeType;
        }
        
        [System.Runtime.CompilerServices.SpecialNameAttribute()]
        public static PropertyInfo NameProperty()
        {
            if (IronEasel.IsReferenceEqual(nameProperty, null))
            {
                // Name may be qualified and may omit the Attribute suffix, so a plain string match
                // against a type name can miss it.
                nameProperty = PropertyLookup.GetProperty2(NodeType(), "Name");
            }
            return nameProperty;
        }
        
        [System.Runtime.CompilerServices.SpecialNameAttribute()]
        public static PropertyInfo ArgumentListProperty()
        {
            if (IronEasel.IsReferenceEqual(argumentListProperty, null))
            {
                // ArgumentList is null when the attribute is written without parentheses.
                argumentListProperty = PropertyLookup.GetProperty2(NodeType(), "ArgumentList");
            }
            return argumentListProperty;
        }
    }
}
