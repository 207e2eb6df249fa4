/*
 * Evaluates a parenthesized expression. It requires exactly one inner expression, evaluates that
 * through ExpressionTreeEvaluator, and copies the inner value and return type onto the outer node.
 */
using TalreLio.CodeObjectModel.Reflection;

namespace ExpressionEvaluation
{
    internal sealed class ParenthesizedExpressionEvaluator
    {
        internal static void EvaluateParenthesized(IExpression expression, bool only_declaration)
        {
            // Empty or multi-item parentheses are rejected before any evaluation happens.
            if (expression.InnerExpressions.Count != 1)
            {
                throw new ExpressionException(expression, "error: invalid parenthesized expression");
            }

            IExpression inner_expression = expression.InnerExpressions[0];

            ExpressionTreeEvaluator.Evaluate(inner_expression, only_declaration);
            expression.Value = inner_expression.Value;
			expression.ReturnType = inner_expression.ReturnType;
        }
    }
}
