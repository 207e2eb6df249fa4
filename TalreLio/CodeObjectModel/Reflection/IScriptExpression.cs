namespace TalreLio.CodeObjectModel.Reflection
{
    /// <summary>
    /// An expression of a script (JavaScript) statement.
    /// </summary>
    public interface IScriptExpression : IScope
    {
        /// <summary>
        /// The statement or expression that holds this one.
        /// </summary>
        object Parent { get; }

        ScriptExpressionType ExpressionType { get; }

        ScriptExpressionCollection InnerExpressions { get; }

        IIdentifier Identifier { get; }

        object Value { get; }

        IScript ProjectFileScript { get; }
    }
}
