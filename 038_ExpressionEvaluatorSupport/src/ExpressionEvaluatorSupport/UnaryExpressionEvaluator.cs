/*
 * Evaluates a unary-level expression by dispatching on its kind: literals are left as they are,
 * primary expressions and member access are delegated to their own resolvers, and any unlisted
 * kind throws an ExpressionException.
 */
#region Using directives


using TalreLio.CodeObjectModel.Reflection;

#endregion

namespace ExpressionEvaluatorSupport
{
	/// <summary>
    /// Evaluator for unary expressions.
	/// </summary>
	internal sealed class UnaryExpressionEvaluator
	{
		#region Methods

		#region Public Methods

        /// <summary>
        /// Evaluates the specified expression.
        /// </summary>
        /// <param name="expression">The expression.</param>
        /// <param name="searchForward">if set to <c>true</c> then search forward.</param>
		internal static void Evaluate(IExpression expression,bool searchForward)
		{
			switch (expression.ExpressionType) 
			{
				case ExpressionType.Literal:
					break;

				case ExpressionType.Primary:
					PrimaryExpressionEvaluator.Evaluate(expression,searchForward);
					break;

				case ExpressionType.MemberAccess:
					NamespaceMemberResolver.ResolveNamespaceMember(expression,searchForward);
					break;

				case ExpressionType.Parenthesized:
				case ExpressionType.Cast:
				case ExpressionType.Unary:
				{
					int count = expression.InnerExpressions.Count;
					for(int i=0;i<count;i++) 
					{
						Evaluate(expression.InnerExpressions[i],searchForward);
					} // for
					// Parenthesized, cast and unary forms first evaluate every inner expression
					// recursively, then take the value and return type of the first one.
					expression.Value = expression.InnerExpressions[0].Value;
					expression.ReturnType = expression.InnerExpressions[0].ReturnType;
					break;
				}
				default:
					throw new ExpressionException(expression,"error: invalid unary expression");
			}
		}

		#endregion Public Methods

		#endregion Methods
	}
}
