/*
 * Helpers for resolving names while an expression is evaluated: finding local variables and
 * parameters visible from a member, checking whether a member may be used from a type, formatting
 * located error messages and looking through wrapper expressions. Parameter lookup searches the
 * member's own parameter list first, then a property's declaration parameters. Lookup also follows
 * parameters whose names start with '*' into the anonymous methods of the query they were
 * generated from. None of the methods keep state between calls.
 */
using System;
using System.Globalization;
using TalreLio.CodeObjectModel.Reflection;

namespace ExpressionEvaluation
{
	internal sealed class ExpressionLookup
	{
		private ExpressionLookup()
		{
		}

		internal static ILocalVariable CreateLocalVariable(IExpression expression, string name, IMember member, bool caseSensetive)
		{
			return LocalVariableFinder.FindVisibleLocalVariable(expression, name, member, caseSensetive);
		}

		/// <summary>
		/// Returns null when no parameter matches. A readable property with no declaration
		/// parameters, whose getter region contains the expression, returns null at once, so its
		/// parameter lists are never searched.
		/// </summary>
		internal static IParameter FindParameter(string name, IExpression expression, IMember member, bool caseSensetive)
		{
			IParameter result = null;
			IProperty property = member as IProperty;

			if (property != null)
			{
				if (property.CanGet)
				{
					if (property.DeclarationParameters == null || property.DeclarationParameters.Count == 0)
					{
						if (expression.Region != null)
						{
							if (property.GetterRegion != null)
							{
								if (property.GetterRegion.IsInsideRegion(expression.Region))
									return null;
							}
						}
					}
				}
			}

			// A match in the member's own parameter list wins over the property's declaration
			// parameters searched next.
			IParameters doParameters = member as IParameters;
			if (doParameters != null)
			{
				result = FindParameterDeep(doParameters.Parameters, name, member, caseSensetive);

				if (result != null)
					return result;
			}

			property = member as IProperty;
			if (property != null)
				result = FindParameterDeep(property.DeclarationParameters, name, member, caseSensetive);

			return result;
		}

		/// <summary>
		/// Compares names in order and returns the first match, so with duplicate names the earlier
		/// parameter wins. A null or empty collection gives null.
		/// </summary>
		private static IParameter FindParameterDeep(ParameterCollection parameters, string name, IMember member, bool caseSensetive)
		{
			if (parameters != null)
			{
				if (parameters.Count > 0)
				{
					for (int i = 0; i < parameters.Count; ++i)
					{
						IParameter parameter = parameters[i];

						string parameterName = parameter.Name;

						if (String.Compare(parameterName, name, caseSensetive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
							return parameter;

						if (parameterName != null)
						{
							// A name starting with '*' marks a parameter generated from a query
							// variable. Its invocation's second inner expression is walked, and
							// each entry's first inner expression, if it is an anonymous method,
							// has its parameters searched recursively.
							if (parameterName.Length > 0 && parameterName[0] == '*')
							{
								IVariable iVariable = parameter.GeneratedFrom;
								if (iVariable != null)
								{
									IExpression iExpression = iVariable.QueryExpression;
									if (iExpression != null)
									{
										if (iExpression.ExpressionType == ExpressionType.Invocation)
										{
											if (iExpression.InnerExpressions != null)
											{
												if (iExpression.InnerExpressions.Count > 1)
												{
													IExpression from = iExpression.InnerExpressions[1];
													if (from != null)
													{
														ExpressionCollection expressions = from.InnerExpressions;
														if (expressions != null)
														{
															for (int j = 0, Len = expressions.Count; j < Len; ++j)
															{
																IExpression iExpression2 = expressions[j];
																if (iExpression2 != null)
																{
																	if (iExpression2.InnerExpressions != null)
																	{
																		if (iExpression2.InnerExpressions.Count > 0)
																		{
																			IExpression iExpression3 = iExpression2.InnerExpressions[0];
																			if (iExpression3 != null)
																			{
																				if (iExpression3.ExpressionType == ExpressionType.AnonymousMethod)
																				{
																					IAnonymousMethod iAnonymousMethod = iExpression3.AnonymousMethod;
																					if (iAnonymousMethod != null)
																					{
																						// The anonymous method is passed on as the member,
																						// so nested generated parameters are followed the
																						// same way.
																						IParameter iParameter = FindParameterDeep(iAnonymousMethod.Parameters, name, iAnonymousMethod, caseSensetive);
																						if (iParameter != null)
																							return iParameter;
																					}
																				}
																			}
																		}
																	}
																}
															}
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// A null type means no context to check, so everything counts as visible. Public and
		/// protected members always pass. Internal members pass when the type is their parent or
		/// lies in the same project. Any other member, private included, gives false.
		/// </summary>
		internal static bool IsMemberVisible(IType type, IDecoration member)
		{
			if (type == null)
				return true;
			if (member.IsPublic || member.IsProtected)
				return true;
			if (member.IsInternal)
			{
				// An internal decoration must also be an IMember, or this cast throws.
				IMember member2 = (IMember)member;
				if (type == member2.Parent)
					return true;
				if (type.TypeDeclarations.FirstDeclaration.Unit.Project == member2.Unit.Project)
					return true;
			}
			return false;
		}

		internal static string FormatErrorMessage(IExpression expression, string exceptionMessage)
		{
			string unitFileName = expression.ProjectFile.FullName;
			int line = expression.Region.StartLine;
			int column = expression.Region.StartColumn;
			return String.Format(CultureInfo.InvariantCulture, exceptionMessage, unitFileName, line, column);
		}

		internal static IExpression FindAnonymousMethodExpression(IExpression expression)
		{
			return FindExpressionOfType(expression, ExpressionType.AnonymousMethod);
		}

		/// <summary>
		/// Returns null when the unwrapped expression is not of the requested type.
		/// </summary>
		internal static IExpression FindExpressionOfType(IExpression expression, ExpressionType type)
		{
			IExpression iExpression = expression;

			// Steps through parenthesized, checked, unary and primary wrappers by their first
			// inner expression, so ((x => y)) reaches the anonymous method. A wrapper of these
			// kinds matches the requested type only when it has no inner expressions left.
			while (iExpression != null && iExpression.InnerExpressions != null && iExpression.InnerExpressions.Count > 0 &&
				(iExpression.ExpressionType == ExpressionType.Parenthesized || iExpression.ExpressionType == ExpressionType.Checked || iExpression.ExpressionType == ExpressionType.Unary ||
				 iExpression.ExpressionType == ExpressionType.Primary))
				iExpression = iExpression.InnerExpressions[0];

			if (iExpression != null)
			{
				if (iExpression.ExpressionType == type)
					return iExpression;
			}

			return null;
		}
	}
}
