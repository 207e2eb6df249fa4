/*
 * A code-analysis rule that flags calls to the System.String methods Compare, EndsWith, Equals,
 * IndexOf, LastIndexOf or StartsWith when String declares a sibling overload taking one extra
 * trailing System.StringComparison parameter. It also offers six corrections that append a
 * StringComparison value to the call's arguments. Check resolves the invoked method, confirms it
 * is declared on System.String and lacks a trailing StringComparison, then looks for such an
 * overload; on a match it records the element and stores the method's fully qualified name in
 * _overloadName. AutoCorrectionOptions, ViolationDescription and CorrectDescription read that
 * state, so Check must succeed before Correct is called.
 */
using System;
using Globalization = System.Globalization;
using TalreLio.CodeItRight.Sdk;
using TalreLio.CodeItRight.Sdk.Core;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Exceptions;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Core.Utils;
using TalreLio.CodeItRight.Sdk.Utils;
using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.CodeItRight.Rules.Globalization
{
	#region Code It Right Metadata

	[Serializable]
	[Category(@"TalreLio.Globalization")]
	[FxCopMapping(@"Microsoft.Globalization", "CA1307:SpecifyStringComparison")]
	[ModificationDate("12/16/2015")]
	#endregion
	public class SpecifyStringComparison : TalreLioGlobalizationRuleBase
	{
		/// <summary>
		/// Compared ignoring case against a parameter's type name to recognise a StringComparison
		/// parameter.
		/// </summary>
		private const string StringComparisonFullName = "System.StringComparison";
		/// <summary>
		/// These texts are inserted verbatim and unqualified, which is why Correct_0 also adds a
		/// using directive for System.
		/// </summary>
		private const string StringComparisonCurrentCulture = "StringComparison.CurrentCulture";
		private const string StringComparisonCurrentCultureIgnoreCase = "StringComparison.CurrentCultureIgnoreCase";
		private const string StringComparisonInvariantCulture = "StringComparison.InvariantCulture";
		private const string StringComparisonInvariantCultureIgnoreCase = "StringComparison.InvariantCultureIgnoreCase";
		private const string StringComparisonOrdinal = "StringComparison.Ordinal";
		private const string StringComparisonOrdinalIgnoreCase = "StringComparison.OrdinalIgnoreCase";

		#region Fields

		private const string TITLE = @"Specify StringComparison";
		private const SeverityLevel SEVERITY = SeverityLevel.Error;
		private const RuleScopes SCOPES = RuleScopes.MethodOperator | RuleScopes.FieldInitializer | RuleScopes.PropertyInitializer | RuleScopes.LocalVariableInitializer | RuleScopes.ForLoop | RuleScopes.ForeachLoop | RuleScopes.WhileLoop | RuleScopes.DoWhileLoop | RuleScopes.IfStatement | RuleScopes.SwitchStatement | RuleScopes.SwitchCaseStatement | RuleScopes.BinaryOperatorStatement | RuleScopes.LockStatement | RuleScopes.UsingStatement | RuleScopes.ReturnStatement | RuleScopes.FieldAssignment | RuleScopes.LocalVariableAssignment;
		private const RuleTargets AVAILABLE_TARGETS = RuleTargets.Expression;
		private IExpressionInfo _expressionInfo = null;
		/// <summary>
		/// Null until Check records a violation; the description properties return an empty string
		/// while it is null or empty.
		/// </summary>
		private String _overloadName = null;

		#endregion Fields


		#region TalreLioRuleBase overridden methods

		public override string[] AutoCorrectionOptions
		{
			get
			{
				// The order must match the switch in Correct: 0 CurrentCulture, 1
				// CurrentCultureIgnoreCase, 2 Ordinal, 3 OrdinalIgnoreCase, 4 InvariantCulture, 5
				// InvariantCultureIgnoreCase.
				return Element != null
					   			? new string[] {
						                   String.Format(Globalization::CultureInfo.InvariantCulture, "Call overload of \"{0}\" method and pass \"System.StringComparison.CurrentCulture\" as argument", _overloadName),
						                   String.Format(Globalization::CultureInfo.InvariantCulture, "Call overload of \"{0}\" method and pass \"System.StringComparison.CurrentCultureIgnoreCase\" as argument", _overloadName),
						                   String.Format(Globalization::CultureInfo.InvariantCulture, "Call overload of \"{0}\" method and pass \"System.StringComparison.Ordinal\" as argument", _overloadName),
						                   String.Format(Globalization::CultureInfo.InvariantCulture, "Call overload of \"{0}\" method and pass \"System.StringComparison.OrdinalIgnoreCase\" as argument", _overloadName),
						                   String.Format(Globalization::CultureInfo.InvariantCulture, "Call overload of \"{0}\" method and pass \"System.StringComparison.InvariantCulture\" as argument", _overloadName),
						                   String.Format(Globalization::CultureInfo.InvariantCulture, "Call overload of \"{0}\" method and pass \"System.StringComparison.InvariantCultureIgnoreCase\" as argument", _overloadName),
						               } 
					   			: new string[] { };
			}
		}

		public override bool Check(IElementInfo element)
		{
			IExpression expression = GetExpressionFromElement(element);
			if (expression != null)
			{
				if (expression.ExpressionType == ExpressionType.Invocation)
				{
					// InnerExpressions[1] is treated as the argument list, the same index
					// Correct_0 rewrites. Calls that contain a named argument are never reported.
					if (expression.InnerExpressions.Count > 1 && IsNamedArgumentProvided(expression.InnerExpressions[1]))
					{
						return false;
					}
					// Passed to the member lookup so that overloads are found by name using the
					// project's case rules.
					bool isCaseSensitive = expression.Unit.Project.CaseSensitive;

					IExpression reference = expression.FindByType(ExpressionType.MemberAccess);
					if (reference != null)
					{
						IType locationType = reference.ParentType;
						IdentifierCollection identifiers = reference.Identifiers;
						if (identifiers != null && identifiers.Count > 0)
						{
							IIdentifier identifier = identifiers.FirstItem;
							// Only the first identifier of the member access is tested. The name
							// match ignores case and yields the method's index in _methodsToCheck,
							// or -1.
							if (identifier != null && IsRequiredMethod(identifier.Name) >= 0)
							{
								// Resolution makes sure the call really binds to a method declared
								// on System.String and not to a user method with the same name.
								object definition = RuleUtilities.ResolveIdentifierDefinition(identifier, reference, locationType as IClassBase, true);
								if (definition != null)
								{
									IMethod method = definition as IMethod;
									if (method != null)
									{
										IClassInterface classInterface = method.Parent as IClassInterface;
										if (classInterface != null && "System.String".Equals(classInterface.FullyQualifiedName, StringComparison.OrdinalIgnoreCase))
										{
											// If the resolved overload already ends with a
											// StringComparison parameter, the call already
											// specifies a comparison and is not reported.
											if (!IsStringComparisonAlreadyPresented(method.Parameters))
											{
												int methodParametersCount = 0;
												if (method.Parameters != null && method.Parameters.Count > 0)
												{
													methodParametersCount = method.Parameters.Count;
												}
												// Fetches every member on String with the same name,
												// so the loop below can inspect all overloads.
												object retValue = MemberHelperProxy.FindMembers(method.Parent, method.Name, isCaseSensitive, true);
												if (retValue != null)
												{
													MethodCollection methods = retValue as MethodCollection;
													if (methods != null)
													{
														int methodsCount = methods.Count;
														// The candidate must have exactly one more
														// parameter. For example, StartsWith(string) has 1,
														// so a 2-parameter overload ending in
														// StringComparison, such as StartsWith(string,
														// StringComparison), is sought.
														methodParametersCount++;
														for (int i = 0; i < methodsCount; i++)
														{
															IMethod m = methods[i];
															// The resolved method itself is excluded, and the
															// leading parameter types must match. The first
															// candidate that passes decides the result.
															if (m != null && m != method && m.Parameters != null && m.Parameters.Count == methodParametersCount && IsStringComparisonParameter(m.Parameters[methodParametersCount - 1]) && CompareParameters(method.Parameters, m.Parameters, isCaseSensitive))
															{
																// If the element cannot be stored, the check fails
																// at once without trying the remaining overloads.
																if (SetElementFromExpression(expression))
																{
																	_overloadName = method.FullyQualifiedName;
																	return true;
																}
																else
																{
																	return false;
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
			return false;
		}

		/// <summary>
		/// Re-derives the expression from the element info. Any exception during lookup is logged,
		/// then surfaces as a CirCorrectException because expression stays null.
		/// </summary>
		private bool Correct_0(IElementInfo elementInfo, string typeToInsert)
		{
			IExpressionInfo expressionInfo = elementInfo as IExpressionInfo;
			if (expressionInfo != null)
			{
				IExpression expression = null;
				try
				{
					expression = CodeElementFactory.GetExpression(expressionInfo);
				}
				catch (Exception ex)
				{
					TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogExceptionHandler("SpecifyStringComparison: ", ex);
				}

				if (expression == null)
				{
					throw new CirCorrectException("Internal error - The expression not found.");
				}

				IExpression invocationExpression = expression.InnerExpressions[1];
				if (invocationExpression == null)
				{
					throw new CirCorrectException("Internal error - The argument list expression not found.");
				}

				// For arguments "a", option 2 yields "a, StringComparison.Ordinal". An empty
				// argument list yields just the constant.
				string codeToInsert = GetCodeToInsert(invocationExpression, typeToInsert);
				if (codeToInsert != null && codeToInsert.Length > 0)
				{
					IExpressionInfo invocationExpressionInfo = CodeElementInfoFactory.GetExpressionInfo(invocationExpression);

					if (invocationExpressionInfo != null)
					{
						IMember expressionMember = ExpressionCommonProxy.GetExpressionMember(expression);
						if (expressionMember != null)
						{
							// Adds a using for System to the declaring type's file so the
							// unqualified StringComparison text resolves.
							SaveCommandUtilities.InsertUsings(@"System", CodeElementInfoFactory.GetTypeInfo(expressionMember.Parent), expressionInfo.ProjectFile);
						}
						invocationExpressionInfo.ReplaceCodeBlock(codeToInsert);
					}
				}

				// Returns true once the expression is found; false only when the element is not an
				// expression info.
				return true;
			}
			return false;
		}

		public SpecifyStringComparison()
		{
			Title = TITLE;
			Severity = SEVERITY;
			// Targets is set from the overridable AvailableTargets property rather than from the
			// constant directly.
			Targets = AvailableTargets;
			Scopes = SCOPES;
		}
		#endregion TalreLioRuleBase overridden methods

		#region TalreLioGlobalizationRuleBase overridden methods

		public override string ID
		{
			get { return "GL00002"; }
		}

		public override RuleTargets AvailableTargets
		{
			get { return AVAILABLE_TARGETS; }
		}

		public override String ViolationDescription
		{
			get
			{
				if (Element != null && _overloadName != null && _overloadName.Length > 0)
				{
					return GetGlobalizationRulesViolationDescription(_overloadName);
				}
				return string.Empty;
			}
		}

		public override String CorrectDescription
		{
			get
			{
				if (Element != null && _overloadName != null && _overloadName.Length > 0)
				{
					return GetGlobalizationRulesFixDescription(_overloadName);
				}
				return string.Empty;
			}
		}

		public override bool Correct(int correctionOptionIndex)
		{
			// The base implementation runs before any rewrite is attempted.
			base.Correct(correctionOptionIndex);
			switch (correctionOptionIndex)
			{
				case 0:
					return Correct_0(Element, StringComparisonCurrentCulture);
				case 1:
					return Correct_0(Element, StringComparisonCurrentCultureIgnoreCase);
				case 2:
					return Correct_0(Element, StringComparisonOrdinal);
				case 3:
					return Correct_0(Element, StringComparisonOrdinalIgnoreCase);
				case 4:
					return Correct_0(Element, StringComparisonInvariantCulture);
				case 5:
					return Correct_0(Element, StringComparisonInvariantCultureIgnoreCase);
			}

			// An index outside 0 to 5 changes nothing and reports failure.
			return false;
		}

		#endregion TalreLioGlobalizationRuleBase overridden methods


		#region Private methods

		/// <summary>
		/// The array order defines the index returned by IsRequiredMethod; callers only test
		/// whether that index is at least 0.
		/// </summary>
		private static readonly string[] _methodsToCheck = { "Compare", "EndsWith", "Equals", "IndexOf", "LastIndexOf", "StartsWith" };
		private int IsRequiredMethod(string methodName)
		{
			if (methodName != null)
			{
				int length = _methodsToCheck.Length;
				for (int i = 0; i < length; i++)
				{
					if (_methodsToCheck[i].Equals(methodName, StringComparison.OrdinalIgnoreCase))
					{
						return i;
					}
				}
			}
			return -1;
		}

		private bool IsStringComparisonParameter(IParameter parameter)
		{
			if (parameter != null && parameter.ReturnType != null)
			{
				string typeFullyQualifiedName = parameter.ReturnType.FullyQualifiedName;
				if (typeFullyQualifiedName != null && typeFullyQualifiedName.Equals(StringComparisonFullName, StringComparison.OrdinalIgnoreCase))
				{
					return true;
				}
			}
			return false;
		}

		private bool IsStringComparisonAlreadyPresented(ParameterCollection parameters)
		{
			bool retValue = false;
			if (parameters != null)
			{
				int parametersCount = parameters.Count;
				if (parametersCount > 0)
				{
					// Only the last parameter is examined, since String's comparison overloads
					// take StringComparison as their final parameter.
					IParameter parameter = parameters[parametersCount - 1];
					if (IsStringComparisonParameter(parameter))
					{
						retValue = true;
					}
				}
			}
			return retValue;
		}

		private bool CompareParameters(ParameterCollection parameters, ParameterCollection parametersWithStringComparison, bool isCaseSensitive)
		{
			// A parameterless method matches trivially. The caller has already checked that the
			// candidate's single parameter is a StringComparison.
			if (parameters.Count == 0)
			{
				return true;
			}
			int length = parameters.Count;
			// The loop runs over the original parameters only. The candidate always has one more,
			// so indexing it by i stays in range. Type names are compared ordinally.
			for (int i = 0; i < length; i++)
			{
				IParameter currentParameter = parameters[i];
				IParameter compParam = parametersWithStringComparison[i];
				// A null parameter, return type or type name on either side counts as a mismatch.
				if (currentParameter != null && currentParameter.ReturnType != null &&
					compParam != null && compParam.ReturnType != null)
				{
					string currentParameterFullName = currentParameter.ReturnType.FullyQualifiedName;
					string compParamFullName = compParam.ReturnType.FullyQualifiedName;
					if (currentParameterFullName != null && compParamFullName != null)
					{
						if (!currentParameterFullName.Equals(compParamFullName, StringComparison.Ordinal))
						{
							return false;
						}
					}
					else
					{
						return false;
					}
				}
				else
				{
					return false;
				}
			}
			return true;
		}

		private string GetCodeToInsert(IExpression argumentListExpression, string typeToInsert)
		{
			// The argument list's source text comes from its ToString result, and the constant is
			// appended to it.
			string retValue = argumentListExpression.ToString();
			if (retValue != null && retValue.Length > 0)
			{
				retValue = retValue + @", " + typeToInsert;
			}
			else
			{
				retValue = typeToInsert;
			}
			return retValue;
		}

		private bool IsNamedArgumentProvided(IExpression expression)
		{
			// A named argument appears as an Assignment sub-expression somewhere within the
			// argument list.
			IExpression retValue = expression.FindByType(ExpressionType.Assignment);
			return !(retValue == null);
		}

		#endregion

	}
}
