/*
 * Evaluates a parenthesized expression by evaluating its one inner expression and copying that
 * expression's Value and ReturnType onto the outer one. Any count other than exactly one inner
 * expression throws ExpressionException.
 */
namespace ExpressionEvaluatorSupport
{
    sealed class ParenthesizedExpressionEvaluator
    {
        internal static void Evaluate(TalreLio.CodeObjectModel.Reflection.IExpression expression, bool isCaseSensitive)
        {
            if (expression.InnerExpressions.Count != 1)
                throw new ExpressionException(expression, "error: invalid parenthesized expression");

            TalreLio.CodeObjectModel.Reflection.IExpression innerExpression = expression.InnerExpressions[0];
            InnerExpressionEvaluator.EvaluateInnerExpressions(innerExpression, isCaseSensitive);
            expression.Value = innerExpression.Value;
            expression.ReturnType = innerExpression.ReturnType;
        }
    }
}
