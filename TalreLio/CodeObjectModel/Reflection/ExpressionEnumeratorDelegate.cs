/*
 * Callback type taken by IExpression.SearchForExpression, given a statement and an expression.
 */
namespace TalreLio.CodeObjectModel.Reflection
{
    public delegate IExpression ExpressionEnumeratorDelegate(IStatement currentStatement, IExpression expression);
}
