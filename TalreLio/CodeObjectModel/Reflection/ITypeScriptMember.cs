using System.Collections.Generic;

namespace TalreLio.CodeObjectModel.Reflection
{
    /// <summary>
    /// A member of a TypeScript type or namespace.
    /// </summary>
    public interface ITypeScriptMember : IScope, IDeclarationIdentifier
    {
        ITypeScriptCompilationUnit Unit { get; }

        ITypeScriptNamespace Namespace { get; }

        ITypeScriptType Parent { get; }

        ITypeScriptReturnType ReturnType { get; }

        string Name { get; }

        string FullyQualifiedName { get; }

        List<IRegion> Decorators { get; }

        TypeScriptVariableCollection Variables { get; }

        TypeScriptStatementCollection Statements { get; }

        MemberModifiers Modifiers { get; }
    }
}
