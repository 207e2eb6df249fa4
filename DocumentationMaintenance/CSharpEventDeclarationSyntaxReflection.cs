/*
 * Resolves by reflection the C# event declaration syntax type and its Modifiers property, storing
 * each in a static field on first success; ModifiersProperty() goes through NodeType(), which goes
 * through CSharpSyntaxAssemblyLoader.
 */
namespace DocumentationMaintenance
{
    using System;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    
    internal static class CSharpEventDeclarationSyntaxReflection
    {
        
        private static Type nodeType;
        
        private static PropertyInfo modifiersProperty;
        
        [System.Runtime.CompilerServices.SpecialNameAttribute()]
        public static Type NodeType()
        {
            if (ReferenceEquals(nodeType, null))
            {
                nodeType = CSharpSyntaxAssemblyLoader.LoadCSharpAssembly().GetType("Microsoft.CodeAnalysis.CSharp.Syntax.EventDeclarationSyntax");
            }
            return nodeType;
        }
        
        [System.Runtime.CompilerServices.SpecialNameAttribute()]
        public static PropertyInfo ModifiersProperty()
        {
            if (ReferenceEquals(modifiersProperty, null))
            {
                // If NodeType() returned null, this call throws NullReferenceException rather than
                // returning null.
                modifiersProperty = NodeType().GetProperty("Modifiers");
            }
            return modifiersProperty;
        }
    }
}
