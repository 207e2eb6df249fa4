using System.Collections.Generic;

namespace TalreLio.CodeObjectModel.Reflection
{
    /// <summary>
    /// A TypeScript type declaration: class, interface, enum or type parameter.
    /// </summary>
    public interface ITypeScriptType : IScope, IDeclarationIdentifier
    {
        ITypeScriptCompilationUnit Unit { get; }

        ITypeScriptNamespace Namespace { get; }

        /// <summary>
        /// The enclosing type; null at namespace level.
        /// </summary>
        ITypeScriptType Parent { get; }

        string Name { get; }

        string FullyQualifiedName { get; }

        List<IRegion> Decorators { get; }

        List<string> BaseTypes { get; }

        TypeScriptMemberCollection Members { get; }
    }
}
