namespace TalreLio.CodeObjectModel.Reflection
{
    /// <summary>
    /// A function of a script (JavaScript) file or block.
    /// </summary>
    public interface IScriptFunction : IScope, IDeclarationIdentifier
    {
        string Name { get; }

        IScript ProjectFileScript { get; }

        /// <summary>
        /// The enclosing function of a nested function; null at top level.
        /// </summary>
        IScriptFunction ParentFunction { get; }

        ScriptFunctionCollection InnerFunctions { get; }

        ScriptParameterCollection Parameters { get; }

        ScriptVariableCollection Variables { get; }

        ScriptStatementCollection Statements { get; }
    }
}
