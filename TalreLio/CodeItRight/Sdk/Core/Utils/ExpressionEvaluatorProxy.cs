/*
 * Runs the refactoring expression evaluator on an expression and, for invocations and object
 * creations, returns the method or constructor it resolved.
 */
namespace TalreLio.CodeItRight.Sdk.Core.Utils
{
    using TalreLio.Core.Services;
    using TalreLio.CodeObjectModel.Reflection;
    using TalreLio.Refactoring.ExpressionEvaluator;

    public sealed class ExpressionEvaluatorProxy
    {
        private ExpressionEvaluatorProxy()
        { }

        public static void Evaluate(IExpression expression, bool isCaseSensitive)
        {
            ExpressionEvaluator.Evaluate(expression, isCaseSensitive);
        }

        public static IMethod EvaluateInvocation(IExpression expression, bool isCaseSensitive)
        {
            // The result comes from a static property that Evaluate sets, so the evaluation must
            // run just before it is read.
            InvocationExpression.Evaluate(expression, isCaseSensitive);
            
            return InvocationExpression.EvaluatedMethod;
        }

        public static IMethod EvaluateCreation(IExpression expression, bool isCaseSensitive)
        {
            // Same two steps: evaluate first, then read the resolved constructor from the static
            // result.
            CreationExpression.Evaluate(expression, isCaseSensitive);
            
            return CreationExpression.EvaluatedConstructor;
        }
    }
}
