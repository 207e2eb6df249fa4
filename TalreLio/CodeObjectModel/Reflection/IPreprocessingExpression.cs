/*
 * A tree of expressions: each has a settable Parent, InnerExpressions, an expression type, an
 * identifier and a value, and a ProcessExpression step.
 */
namespace TalreLio.CodeObjectModel.Reflection
{
  public interface IPreprocessingExpression
  {
    object Parent { get; set; }
    PreprocessingExpressionCollection InnerExpressions { get; }
    PreprocessingExpressionType ExpressionType { get; set; }
    IIdentifier Identifier { get; set; }
    object Value { get; set; }

    void ProcessExpression();
  }
}
