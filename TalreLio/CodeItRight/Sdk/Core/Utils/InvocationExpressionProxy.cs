/*
 * Evaluates an invocation expression and returns the method it resolved, read from the static
 * result that the evaluation leaves behind.
 */
namespace TalreLio.CodeItRight.Sdk.Core.Utils
{
    using TalreLio.Core.Services;
    using TalreLio.CodeObjectModel.Reflection;
    using TalreLio.Refactoring.ExpressionEvaluator;

    public sealed class InvocationExpressionProxy
    {
        private InvocationExpressionProxy()
        { }

        public static IMethod Evaluate(IExpression expression, bool isCaseSensitive)
        {
            InvocationExpression.Evaluate(expression, isCaseSensitive);
            return InvocationExpression.EvaluatedMethod;
        }
    }
}
