/*
 * Evaluates every inner expression of an expression by its kind, then gives the parent the value
 * and return type of its first inner expression. Unary, primary and type-reference children go to
 * their evaluators, and parenthesized children are handled by recursion. Logical and/or children
 * take the System.Boolean class as their value. Unknown kinds are logged through the
 * handled-exception service, not thrown, so the rest of the children are still evaluated.
 */
using System;

using TalreLio.Core.Services;
using TalreLio.CodeObjectModel.Reflection;

namespace ExpressionEvaluatorSupport
{
	internal sealed class InnerExpressionEvaluator
	{
		internal static void EvaluateInnerExpressions(IExpression expression, bool isCaseSensitive)
		{
			ExpressionCollection innerExpressions = expression.InnerExpressions;
			int count = innerExpressions.Count;
			for (int i = 0; i < count; i++) {
				IExpression inner = innerExpressions[i];
				switch (inner.ExpressionType) {
					case ExpressionType.Unary:
						UnaryExpressionEvaluator.Evaluate(inner, isCaseSensitive);
						break;
					case ExpressionType.Primary:
						PrimaryExpressionEvaluator.Evaluate(inner, isCaseSensitive);
						break;
					case ExpressionType.TypeReference:
						TypeReferenceResolver.Evaluate(inner, isCaseSensitive);
						break;
					case ExpressionType.Parenthesized:
						EvaluateInnerExpressions(inner, isCaseSensitive);
						break;
					case ExpressionType.Expression:
						// This case walks the children of the outer expression, not of inner, and
						// then copies the first child's value and return type.
						int expressionCount = expression.InnerExpressions.Count;
						for (int j = 0; j < expressionCount; j++) {
							EvaluateInnerExpressions(expression.InnerExpressions[j], isCaseSensitive);
						}
						if (expressionCount > 0) {
							expression.Value = expression.InnerExpressions[0].Value;
							expression.ReturnType = expression.InnerExpressions[0].ReturnType;
						}
						break;
					case ExpressionType.LogicalAnd:
					case ExpressionType.LogicalOr:
						int operandCount = expression.InnerExpressions.Count;
						for (int j = 0; j < operandCount; j++) {
							EvaluateInnerExpressions(expression.InnerExpressions[j], isCaseSensitive);
						}
						// Whatever the operands resolve to, a logical and/or evaluates to a
						// Boolean, so the system Boolean class becomes its value.
						IParserService parserService = ((IParserService)(ServiceManager.Services.GetService(typeof(IParserService))));
						inner.Value = parserService.GetSystemClass("System.Boolean", true);
						break;
					default:
						IHandledExceptionService exceptionService = ((IHandledExceptionService)(ServiceManager.Services.GetService(typeof(IHandledExceptionService))));
						exceptionService.LogExceptionHandler(new ExpressionException(expression, "error: invalid expression").Message);
						break;
				}
			}
			// The first inner expression decides the parent's result; with no inner expressions
			// the parent's value and return type stay as they were.
			if (count > 0) {
				expression.Value = expression.InnerExpressions[0].Value;
				expression.ReturnType = expression.InnerExpressions[0].ReturnType;
			}
		}
	}
}
