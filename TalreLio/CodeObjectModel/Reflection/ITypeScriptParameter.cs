namespace TalreLio.CodeObjectModel.Reflection
{
    /// <summary>
    /// A parameter of a TypeScript method.
    /// </summary>
    public interface ITypeScriptParameter : IScope, IDeclarationIdentifier
    {
        string Name { get; }

        ITypeScriptReturnType ReturnType { get; }

        ITypeScriptMember ParentMember { get; }

        ITypeScriptCompilationUnit GetUnit();
    }
}
