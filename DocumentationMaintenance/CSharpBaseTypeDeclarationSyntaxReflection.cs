/*
 * Resolves the C# syntax base type for type declarations and its OpenBraceToken and AttributeLists
 * properties by reflection, caching each result in a static field on first success. Both property
 * accessors depend on NodeType(), which depends on the assembly from CSharpSyntaxAssemblyLoader.
 */
namespace DocumentationMaintenance
{
    using System;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    
    internal static class CSharpBaseTypeDeclarationSyntaxReflection
    {
        
        private static Type nodeType;
        
        private static PropertyInfo openBraceTokenProperty;
        
        private static PropertyInfo attributeListsProperty;
        
        [System.Runtime.CompilerServices.SpecialNameAttribute()]
        public static Type NodeType()
        {
            if (ReferenceEquals(nodeType, null))
            {
                // Assembly.GetType returns null for a name it cannot find; if the loader itself
                // returned null, this call throws NullReferenceException instead.
                nodeType = CSharpSyntaxAssemblyLoader.LoadCSharpAssembly().GetType("Microsoft.CodeAnalysis.CSharp.Syntax.BaseTypeDeclarationSyntax");
            }
            return nodeType;
        }
        
        [System.Runtime.CompilerServices.SpecialNameAttribute()]
        public static PropertyInfo OpenBraceTokenProperty()
        {
            if (ReferenceEquals(openBraceTokenProperty, null))
            {
                // Returns null if the resolved type has no public property of this name.
                openBraceTokenProperty = NodeType().GetProperty("OpenBraceToken");
            }
            return openBraceTokenProperty;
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
    }
}
