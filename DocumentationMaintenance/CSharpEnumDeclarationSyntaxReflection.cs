/*
 * Gives reflective access to the C# enum declaration syntax type and its Members property,
 * resolving each once and keeping it in a static field thereafter. MembersProperty() needs
 * NodeType(), which needs the assembly from CSharpSyntaxAssemblyLoader.
 */
namespace DocumentationMaintenance
{
    using System;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    
    internal static class CSharpEnumDeclarationSyntaxReflection
    {
        
        private static Type nodeType;
        
        private static PropertyInfo membersProperty;
        
        [System.Runtime.CompilerServices.SpecialNameAttribute()]
        public static Type NodeType()
        {
            if (ReferenceEquals(nodeType, null))
            {
                nodeType = CSharpSyntaxAssemblyLoader.LoadCSharpAssembly().GetType("Microsoft.CodeAnalysis.CSharp.Syntax.EnumDeclarationSyntax");
            }
            return nodeType;
        }
        
        [System.Runtime.CompilerServices.SpecialNameAttribute()]
        public static PropertyInfo MembersProperty()
        {
            if (ReferenceEquals(membersProperty, null))
            {
                // A null result here leaves the field null, so the search repeats on the next
                // call.
                membersProperty = NodeType().GetProperty("Members");
            }
            return membersProperty;
        }
    }
}
