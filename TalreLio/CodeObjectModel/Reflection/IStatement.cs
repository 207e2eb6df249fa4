namespace TalreLio.CodeObjectModel.Reflection
{
    /// <summary>
    /// A statement of a member body with the expressions, variables and constants it holds.
    /// </summary>
    public interface IStatement : IBlock, IRoutine
    {
        ExpressionCollection Expressions { get; }

        IdentifierCollection Identifiers { get; }

        IRegion StartRegion { get; set; }

        IRegion EndRegion { get; set; }

        /// <summary>
        /// The innermost expression of this statement that holds the given position, or null.
        /// </summary>
        IExpression FindExpressionByLineColumn(int line, int column);

        /// <summary>
        /// The number of statements this one counts for (the metrics sum it).
        /// </summary>
        int StQuantity { get; }
    }
}
