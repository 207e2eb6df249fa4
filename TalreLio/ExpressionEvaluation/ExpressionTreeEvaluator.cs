/*
 * Evaluates each inner expression according to its ExpressionType, either handing it to the unary,
 * cast or dispatcher evaluators or recursing, then lifts the first inner expression's value and
 * return type onto the parent. Unrecognised kinds are logged through IHandledExceptionService
 * rather than thrown, so the remaining inner expressions are still evaluated.
 */
using System;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;

namespace ExpressionEvaluation
{
	/// <summary>
	/// Evaluates the inner expressions of an expression tree.
	/// </summary>
	internal sealed class ExpressionTreeEvaluator {
		internal static void Evaluate( IExpression expression, bool memberScope )
		{
			ExpressionCollection innerExpressions = expression.InnerExpressions;
			int count = innerExpressions.Count;
			for(int x = 0; x < count; x++)
			{
				IExpression innerExpression = innerExpressions[x];
				switch(innerExpression.ExpressionType)
				{
					case ExpressionType.Expression:
						// For a nested Expression, every inner expression of the parent is
						// evaluated recursively, not just this one, and the first one's value and
						// type are copied upward.
						int innerExpressionCount = expression.InnerExpressions.Count;
						for(int j = 0; j < innerExpressionCount; j++)
						{
							Evaluate(expression.InnerExpressions[j], memberScope);
						}
						if (innerExpressionCount > 0) {
							expression.Value = expression.InnerExpressions[0].Value;
							expression.ReturnType = expression.InnerExpressions[0].ReturnType;
						}
						break;
					
					case ExpressionType.TypeReference:
						ExpressionDispatcher.Evaluate(innerExpression, memberScope);
						break;
					
					case ExpressionType.Unary:
						UnaryExpressionEvaluator.EvaluateUnaryExpression(innerExpression, memberScope);
						break;
					
					case ExpressionType.Cast:
						CastExpressionEvaluator.EvaluateCast(innerExpression, memberScope);
						break;
					
					case ExpressionType.Assignment:
						Evaluate(innerExpression, memberScope);
						break;
					
					case ExpressionType.Relational:
					case ExpressionType.Equality:
						for(int i = expression.InnerExpressions.Count, j = 0; j < i; j++)
						{
							Evaluate(expression.InnerExpressions[j], memberScope);
						}
						// A comparison's value becomes the System.Boolean class from the parser
						// service, set on the comparison expression itself.
						IParserService parser = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
						innerExpression.Value = parser.GetSystemClass("System.Boolean", true);
						break;
					
					default:
						IHandledExceptionService handledExceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
						// Logged rather than thrown, so the loop goes on with the next inner
						// expression.
						handledExceptionService.LogExceptionHandler(new ExpressionException(expression, "error: invalid expression"));
						break;
				}
			}
			// This runs after the loop and takes the first inner expression's value and type, so a
			// comparison's Boolean type carries up to this expression.
			if (count > 0) {
				expression.Value = expression.InnerExpressions[0].Value;
				expression.ReturnType = expression.InnerExpressions[0].ReturnType;
			}
		}
	}
}
