/*
 * Evaluates an expression tree by dispatching on each node's expression type to a specialised
 * resolver, which stores Value and ReturnType on the node. Wrapper and list-like nodes recurse
 * into their inner expressions first, then copy the result of the first one upward. A few kinds
 * get a fixed system type directly.
 */
using System;
using System.Text.RegularExpressions;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using TalreLio.Refactoring;
using ExpressionEvaluation;

namespace TalreLio.Refactoring.ExpressionEvaluator
{
	public sealed class ExpressionEvaluator
	{
		public static void Evaluate(IExpression expression, bool isCaseSensitive)
		{
			if (expression == null)
				return;

			// The parser service is fetched for every call but used only by the relational,
			// equality and string concatenation cases.
			IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));

			switch (expression.ExpressionType)
			{
				case ExpressionType.InnerExpression:
				case ExpressionType.Checked:

					// Every inner expression is evaluated, but only a checked expression takes
					// over the first one's Value and ReturnType.
					for (int i = 0, Len = expression.InnerExpressions.Count;  i < Len; ++i)
						Evaluate(expression.InnerExpressions[i], isCaseSensitive);

					if (expression.ExpressionType == ExpressionType.Checked)
					{
						expression.Value = expression.InnerExpressions[0].Value;
						expression.ReturnType = expression.InnerExpressions[0].ReturnType;
					}
					break;

				case ExpressionType.Cast:
					CastExpressionEvaluator.EvaluateCast(expression, isCaseSensitive);
					break;

				case ExpressionType.Parenthesized:
				{
					// A parenthesized expression without exactly one inner expression is left
					// unevaluated.
					if (expression.InnerExpressions.Count != 1)
						break;

					Evaluate(expression.InnerExpressions[0], isCaseSensitive);

					expression.Value = expression.InnerExpressions[0].Value;
					expression.ReturnType = expression.InnerExpressions[0].ReturnType;
					break;
				}

				case ExpressionType.Unary:
				case ExpressionType.Postfix:
					UnaryExpressionEvaluator.EvaluateUnaryExpression(expression, isCaseSensitive);
					break;

				case ExpressionType.Primary:
					ExpressionDispatcher.Evaluate(expression, isCaseSensitive);
					break;

				case ExpressionType.CastOrPrimary:
					CastExpressionResolver.ResolveCastType(expression, isCaseSensitive);
					break;

				case ExpressionType.TypeReference:
					IdentifierResolver2.ResolveIdentifier(expression, null, isCaseSensitive);
					break;

				// this.name resolves name in the type the expression stands in (a bare this is that
				// type), base.name in its base class.
				case ExpressionType.ThisAccess:
					TypeValueAssigner.AssignTypeValue(expression, isCaseSensitive);
					break;

				case ExpressionType.BaseAccess:
					IdentifierResolver2.ResolveIdentifier(expression, null, isCaseSensitive);
					break;

				case ExpressionType.Creation:
				case ExpressionType.ArrayCreation:
					CreationExpression.Evaluate(expression, isCaseSensitive);
					break;

				case ExpressionType.ElementAccess:
					ElementAccessEvaluator.Evaluate(expression, isCaseSensitive);
					break;

				case ExpressionType.Invocation:
					InvocationExpression.Evaluate(expression, isCaseSensitive);
					break;

				case ExpressionType.MemberAccess:
					MyNamespaceResolver.ResolveMemberAccess(expression, isCaseSensitive);
					break;

				case ExpressionType.SimpleName:
					SimpleNameResolver.ResolveSimpleName(expression, isCaseSensitive);
					break;

				case ExpressionType.Sizeof:
					Int32TypeResolver.AssignInt32Type(expression, isCaseSensitive);
					break;

				case ExpressionType.Typeof:
					TypeValueAssigner.AssignTypeValue(expression, isCaseSensitive);
					break;

				case ExpressionType.Literal:
					LiteralValueBinder.BindLiteralValue(expression, isCaseSensitive);
					break;

				case ExpressionType.MemberInitializer:
					InitializerResolver.ResolveInitializerMember(expression, isCaseSensitive);
					break;

				case ExpressionType.TypeArgumentList:
					// The inner expressions are not evaluated here; their ReturnType is read as it
					// already stands, in order, into the list stored as Value.
					int countTypes = expression.InnerExpressions.Count;
					ReturnTypeCollection returnTypes = new ReturnTypeCollection(countTypes);
					for (int i = 0; i < countTypes; ++i)
						returnTypes.Add(expression.InnerExpressions[i].ReturnType);
					expression.Value = returnTypes;
					break;

				case ExpressionType.AnonymousMethod:
					ReturnTypeInferrer.InferExpressionReturnType(expression, isCaseSensitive, false);
					break;

				case ExpressionType.Expression:
				case ExpressionType.Assignment:
				case ExpressionType.Argument:
				{
					// Each inner expression is evaluated; the node then takes the Value and
					// ReturnType of the first. With none, both stay unchanged.
					int countArgs = expression.InnerExpressions.Count;
					for (int i = 0; i < countArgs; i++)
						Evaluate(expression.InnerExpressions[i], isCaseSensitive);

					if (countArgs > 0)
					{
						expression.Value = expression.InnerExpressions[0].Value;
						expression.ReturnType = expression.InnerExpressions[0].ReturnType;
					}
				} break;

				case ExpressionType.Relational:
				case ExpressionType.Equality:
				{
					int countArgs = expression.InnerExpressions.Count;
					for (int i = 0; i < countArgs; i++)
						Evaluate(expression.InnerExpressions[i], isCaseSensitive);
					// The comparison's result is the Boolean system class, stored as Value only;
					// ReturnType is not set.
					expression.Value = parserService.GetSystemClass("System.Boolean", true);
					break;
				}

				case ExpressionType.StringConcatenation:
					// The operands are not evaluated; the result is always the String system
					// class.
					expression.Value = parserService.GetSystemClass("System.String", true);
					break;

				default:
					// Unknown expression types are logged as a handled exception and evaluation
					// continues without throwing.
					IHandledExceptionService handledExceptionService;
					handledExceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
					handledExceptionService.LogExceptionHandler(
						new ExpressionException(
							expression, "error: invalid expression"));
					break;
			}
		}
	}
}
