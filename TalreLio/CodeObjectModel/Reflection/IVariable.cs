namespace TalreLio.CodeObjectModel.Reflection
{
    /// <summary>
    /// A local variable declared in a statement.
    /// </summary>
    public interface IVariable : ILocalVariable, ICreationExpression
    {
        /// <summary>
        /// The query a range variable (from/let) is bound to.
        /// </summary>
        IExpression QueryExpression { get; set; }
    }
}
