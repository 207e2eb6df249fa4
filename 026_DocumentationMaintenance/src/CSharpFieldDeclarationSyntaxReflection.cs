namespace DocumentationMaintenance
{
    using System;
    using System.Runtime.CompilerServices;
    
    /// <summary>
    /// Finds FieldDeclarationSyntax by name in the environment's C# compiler library, so no
    /// compile-time reference to it is needed.
    /// </summary>
    internal static class CSharpFieldDeclarationSyntaxReflection
    {
        
        private static Type nodeType;
        
        [System.Runtime.CompilerServices.SpecialNameAttribute()]
        public static Type NodeType()
        {
            if (GlyphMarker05.IsReferenceEqual(nodeType, null))
            {
                nodeType = SelfInstanceHolder107.LoadType(CSharpSyntaxAssemblyLoader.LoadCSharpAssembly(), "Microsoft.CodeAnalysis.CSharp.Syntax.FieldDeclarationSyntax");
            }
            return nodeType;
        }
    }
}
