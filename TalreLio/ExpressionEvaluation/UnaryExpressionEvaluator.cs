/*
 * Evaluates unary-level expression nodes by kind and gives most of them the value and return type
 * of their first inner expression. Casts are handed to CastExpressionResolver, typeof is left as
 * it is, and any other kind raises an ExpressionException.
 */
using System;
using TalreLio.CodeObjectModel.Reflection;

namespace ExpressionEvaluation
{
	internal sealed class UnaryExpressionEvaluator
	{
		internal static void EvaluateUnaryExpression( IExpression expression, bool ignoreCase )
		{
			switch ( expression.ExpressionType )
			{
				case ExpressionType.Typeof:
					// A typeof node gets no value or return type here and keeps whatever it held
					// before the call.
					break;
				// A unary level node holds its operand, a primary expression, and takes its result.
                case ExpressionType.Unary:
					ExpressionDispatcher.Evaluate( expression.InnerExpressions[0], ignoreCase );
					expression.Value = expression.InnerExpressions[0].Value;
					expression.ReturnType = expression.InnerExpressions[0].ReturnType;
					break;
				case ExpressionType.Cast:
					CastExpressionResolver.ResolveCastType( expression, ignoreCase );
					break;
				case ExpressionType.Addition:
				case ExpressionType.Substraction:
				    // Each operand is evaluated through this method again rather than through
				    // ExpressionDispatcher, so an operand that is not itself a unary-level kind
				    // throws. The node then takes only its first operand's value and type.
				    for( int i = expression.InnerExpressions.Count, j = 0; j < i; j++ )
				        EvaluateUnaryExpression( expression.InnerExpressions[j], ignoreCase );
					expression.Value = expression.InnerExpressions[0].Value;
					expression.ReturnType = expression.InnerExpressions[0].ReturnType;
					break;
				case ExpressionType.Parenthesized:
				    // when getting the expression (i + 2) we are loosing the return type
				    // so evaluate again
				    for( int i = expression.InnerExpressions.Count, j = 0; j < i; j++ )
				        EvaluateUnaryExpression( expression.InnerExpressions[j], ignoreCase );
					expression.Value = expression.InnerExpressions[0].Value;
					expression.ReturnType = expression.InnerExpressions[0].ReturnType;
					break;
				default:
					throw new ExpressionException( expression, "error: invalid unary expression" );
			}
		}
	}
}
