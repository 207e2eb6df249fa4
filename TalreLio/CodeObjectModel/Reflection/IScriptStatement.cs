namespace TalreLio.CodeObjectModel.Reflection
{
    /// <summary>
    /// A statement of a script (JavaScript) function.
    /// </summary>
    public interface IScriptStatement : IScriptBlock
    {
        ScriptVariableCollection Variables { get; }

        ScriptExpressionCollection Expressions { get; }
    }
}
