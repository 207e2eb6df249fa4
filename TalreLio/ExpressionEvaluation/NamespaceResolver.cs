/*
 * Resolves an expression as a simple name, then replaces the candidate list that resolution leaves
 * in the expression's Value with the first candidate that is a namespace. It also records that
 * namespace as the last identifier's definition.
 */
using System;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Refactoring.ExpressionEvaluator;

namespace ExpressionEvaluation
{
	internal sealed class NamespaceResolver
	{
		public NamespaceResolver()
		{
		}

		internal static void ResolveNamespace(IExpression expression, bool isCaseSensetive)
		{
			SimpleNameResolver.ResolveSimpleName(expression, isCaseSensetive);

			System.Collections.ArrayList returnTypes = expression.Value as System.Collections.ArrayList;

			if (returnTypes != null)
			{
				for (int i = 0, Len = returnTypes.Count; i < Len; ++i)
				{
					ExpressionResult root = returnTypes[i] as ExpressionResult;
					if (root != null)
					{
						if (root.Value is INamespace)
						{
							expression.Value = root.Value;

							// With no identifiers, the namespace is still kept as the Value.
							if (expression.Identifiers == null)
								break;

							if (expression.Identifiers.Count <= 0)
								break;

							expression.Identifiers.LastItem.Definition = root.Value;

							return;
						}
					}
				}
			}
		}
	}
}
