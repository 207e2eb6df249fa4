/*
 * Resolves the C# enum member declaration syntax type from the assembly given by
 * CSharpSyntaxAssemblyLoader and caches it in a static field, retrying on later calls while the
 * lookup yields null.
 */
namespace DocumentationMaintenance
{
    using System;
    using System.Runtime.CompilerServices;
    
    internal static class CSharpEnumMemberDeclarationSyntaxReflection
    {
        
        private static Type nodeType;
        
        [System.Runtime.CompilerServices.SpecialNameAttribute()]
        public static Type NodeType()
        {
            if (ReferenceEquals(nodeType, null))
            {
                nodeType = CSharpSyntaxAssemblyLoader.LoadCSharpAssembly().GetType("Microsoft.CodeAnalysis.CSharp.Syntax.EnumMemberDeclarationSyntax");
            }
            return nodeType;
        }
    }
}
