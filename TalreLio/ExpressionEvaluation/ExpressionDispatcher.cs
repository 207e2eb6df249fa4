/*
 * Routes an expression to the evaluator for its ExpressionType. Wrapper kinds (Parenthesized,
 * Primary, ArgumentList) recurse into their inner expressions and copy the value and return type
 * upward. Other kinds are handed to a specialised resolver that sets the results on the expression
 * itself. Kinds that are not matched are logged instead of thrown, so evaluation of the
 * surrounding tree goes on.
 */
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using TalreLio.Refactoring.ExpressionEvaluator;

namespace ExpressionEvaluation
{
    internal sealed class ExpressionDispatcher
    {
        internal static void Evaluate(IExpression expression, bool only_declaration)
        {
            // The service is fetched on every call but used only by the default branch.
            IHandledExceptionService log = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));

            switch (expression.ExpressionType)
            {
                // Assumes exactly one inner expression; only index 0 is evaluated and copied.
                case ExpressionType.Parenthesized :
                        ExpressionDispatcher.Evaluate(expression.InnerExpressions[0], only_declaration);
                        expression.Value = expression.InnerExpressions[0].Value;
						expression.ReturnType = expression.InnerExpressions[0].ReturnType;
                    return;

                // A primary node holds the expression it stands for (a name, a call, an access ...),
                // which the expression evaluator resolves by its kind.
                case ExpressionType.Primary :
                        ExpressionEvaluator.Evaluate(expression.InnerExpressions[0], only_declaration);
                        expression.Value = expression.InnerExpressions[0].Value;
                        expression.ReturnType = expression.InnerExpressions[0].ReturnType;
                    return;

                case ExpressionType.ArrayCreation :
                case ExpressionType.Creation :
                    CreationExpression.Evaluate(expression, only_declaration);
                    return;

                // Ends with break rather than return, but nothing follows the switch, so the
                // effect is the same.
                case ExpressionType.MemberAccess :
                    SimpleNameResolver.ResolveSimpleName(expression, only_declaration);
                    break;

                case ExpressionType.ElementAccess :
                    MyNamespaceResolver.ResolveMemberAccess(expression, only_declaration);
                    return;

                case ExpressionType.Invocation :
                    InvocationExpression.Evaluate(expression, only_declaration);
                    return;

                case ExpressionType.Sizeof :
                    TypeValueAssigner.AssignTypeValue(expression, only_declaration);
                    return;

                case ExpressionType.Typeof :
                    IdentifierResolver2.ResolveIdentifier(expression, null, only_declaration);
                    return;

                case ExpressionType.My :
                    MyExpressionResolver.ResolveMyExpression(expression, only_declaration);
                    return;

                case ExpressionType.XMLMemberAccess :
                    XmlMemberAccessBinder.BindXmlMemberAccess(expression, only_declaration);
                    return;

                case ExpressionType.Type :
                    SystemTypeResolver.ResolveSystemType(expression, only_declaration);
                    return;

                case ExpressionType.Cast :
                    CastExpressionResolver.ResolveCastType(expression, only_declaration);
                    return;

                case ExpressionType.Unary :
                    UnaryExpressionEvaluator.EvaluateUnaryExpression(expression, only_declaration);
                    return;

                case ExpressionType.Checked :
				    LiteralValueBinder.BindLiteralValue(expression, only_declaration);
					return;

				// Every argument is evaluated in order. The list then takes the value and return
				// type of the first argument; for example, for (a, b) it takes those of a. An
				// empty list would fail on index 0.
				case ExpressionType.ArgumentList :
					int count = expression.InnerExpressions.Count;

					for (int i = 0; i < count; i++)
					{
						Evaluate(expression.InnerExpressions[i], only_declaration);
					}

					expression.Value = expression.InnerExpressions[0].Value;
					expression.ReturnType = expression.InnerExpressions[0].ReturnType;
					return;

                // A simple name is not resolved here; its Value and ReturnType keep whatever they
                // held before.
                case ExpressionType.SimpleName :
                    break;

                // An unknown kind is reported through the handled-exception service and not
                // rethrown, so the caller sees no error and the expression keeps its prior Value.
                default :
                    log.LogExceptionHandler(new ExpressionException(expression, "error: invalid inner primary expression type"));
                    break;
            }
        }
    }
}
