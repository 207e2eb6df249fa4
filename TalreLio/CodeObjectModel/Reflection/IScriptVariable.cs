namespace TalreLio.CodeObjectModel.Reflection
{
    /// <summary>
    /// A variable of a script (JavaScript) file or function.
    /// </summary>
    public interface IScriptVariable : IScope, IDeclarationIdentifier
    {
        string Name { get; }

        IScript ProjectFileScript { get; }

        IScriptFunction ParentFunction { get; }

        IScriptStatement ParentStatement { get; }

        IScriptExpression InitExpression { get; }
    }
}
