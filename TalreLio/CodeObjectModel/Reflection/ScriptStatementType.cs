using System;

namespace TalreLio.CodeObjectModel.Reflection
{
    /// <summary>
    /// Kind of a script (JavaScript) statement.
    /// </summary>
    public enum ScriptStatementType
    {
        None,
        Block,
        Expression,
        Variable,
        Function,
        If,
        For,
        ForIn,
        ForVariable,
        ForInVariable,
        While,
        DoWhile,
        Switch,
        With,
        Break,
        Return,
        Try,
        Labeled
    }
}
