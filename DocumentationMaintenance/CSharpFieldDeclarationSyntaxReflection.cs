/*
 * Resolves the C# field declaration syntax type by name from the assembly returned by
 * CSharpSyntaxAssemblyLoader, caching it in a static field once the lookup succeeds and retrying
 * while it yields null.
 */
namespace DocumentationMaintenance
{
    using System;
    using System.Runtime.CompilerServices;
    
    internal static class CSharpFieldDeclarationSyntaxReflection
    {
        
        private static Type nodeType;
        
        [System.Runtime.CompilerServices.SpecialNameAttribute()]
        public static Type NodeType()
        {
            if (ReferenceEquals(nodeType, null))
            {
                nodeType = CSharpSyntaxAssemblyLoader.LoadCSharpAssembly().GetType("Microsoft.CodeAnalysis.CSharp.Syntax.FieldDeclarationSyntax");
            }
            return nodeType;
        }
    }
}
