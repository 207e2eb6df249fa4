/*
 * Exposes local constants and variables, and finds an expression through a caller-supplied
 * ExpressionEnumeratorDelegate.
 */
namespace TalreLio.CodeObjectModel.Reflection
{
  public interface IRoutine
  {
    LocalConstantCollection Constants { get; }
    VariableCollection Variables { get; }

    IExpression SearchForExpression(ExpressionEnumeratorDelegate expressionEnumerator);
  }
}
