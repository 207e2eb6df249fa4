/*
 * Flags calls to a fixed set of System.String comparison and search methods whose last argument
 * selects an invariant-culture StringComparison, and offers to swap it for an ordinal one. Check
 * walks an invocation down to its member access, resolves the first identifier to a method
 * declared on System.String, then inspects that method's last parameter and the call's last
 * argument text. On a hit it stores the method's full name and the invariant value found in fields
 * that the option, description and correction members read afterwards, so Check must succeed
 * before they are used. Correct maps option 0 to StringComparison.Ordinal and option 1 to
 * OrdinalIgnoreCase, rewrites the argument list text and adds a using for System.
 */
using System;
using System.Globalization;
using System.Text;
using TalreLio.CodeItRight.Sdk;
using TalreLio.CodeItRight.Sdk.Core.Exceptions;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Rules;
using TalreLio.CodeItRight.Sdk.Utils;
using TalreLio.Core.ExceptionHandling;
using TalreLio.CodeObjectModel;
using CirCodeElementFactory = TalreLio.CodeItRight.Sdk.CodeElementFactory;
using CirCodeElementInfoFactory = TalreLio.CodeItRight.Sdk.CodeElementInfoFactory;
using CirCodeProxy = TalreLio.CodeItRight.Sdk.Core.Utils.ExpressionCommonProxy;
using CoExpression = TalreLio.CodeObjectModel.Reflection.IExpression;
using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.CodeItRight.Rules.Globalization
{
	/// <summary>
	/// Represents the rule that determines which string comparison operation does not explicitly specify StringComparison.Ordinal or StringComparison.OrdinalIgnoreCase if the operation takes a string comparison argument.
	/// </summary>
	[Serializable]
	[ModificationDate("12/19/2014")]
	[FxCopMapping("Microsoft.Globalization", new[] { "CA1309:UseOrdinalStringComparison" })]
	[Category("TalreLio.Globalization")]
	public class UseOrdinalStringComparison :
		TalreLioGlobalizationRuleBase
	{

		// Compared case-insensitively with the full type name of a method's last parameter to
		// decide whether the overload takes a comparison argument.
		private const string StringComparisonFullName = "System.StringComparison";

		// The two invariant values are stored in _cultureInfoName for the violation text; the two
		// ordinal values are the replacement text passed to Correct_0.
		private const string StringComparisonInvariantCulture = "StringComparison.InvariantCulture";
		private const string StringComparisonInvariantCultureIgnoreCase = "StringComparison.InvariantCultureIgnoreCase";
		private const string StringComparisonOrdinal = "StringComparison.Ordinal";
		private const string StringComparisonOrdinalIgnoreCase = "StringComparison.OrdinalIgnoreCase";

        /// <summary>
        /// Gets the automatic correction options.
        /// </summary>
        /// <value>The automatic correction options.</value>
		public override string[] AutoCorrectionOptions
		{
		    get
		    {
                // The option texts embed _overloadName, which only Check sets; their order matches
                // the indices Correct dispatches on (0 is Ordinal, 1 is OrdinalIgnoreCase).
                if (Element != null)
		       	{
                    return new[] 
                    {
                        string.Format(CultureInfo.InvariantCulture, "Call overload of \"{0}\" method and pass \"System.StringComparison.Ordinal\" as argument", _overloadName),
                        string.Format(CultureInfo.InvariantCulture, "Call overload of \"{0}\" method and pass \"System.StringComparison.OrdinalIgnoreCase\" as argument", _overloadName)
                    };				
		       	}
		       return new string[0];
		    }
		}

        /// <summary>
        /// Checks the specified expression.
        /// </summary>
        /// <param name="element">The expression.</param>
        /// <returns><c>true</c> if the element violates this rule, <c>false</c> otherwise.</returns>
		public override bool Check(IElementInfo element)
		{
			var expression = GetExpressionFromElement(element);
			if (expression != null)
			{
				if (expression.ExpressionType == ExpressionType.Invocation)
				{
					// Case sensitivity comes from the project and is later used for the suffix
					// match on the last argument.
					var prj = expression.Unit.Project;
					bool isCaseSensitive = prj.CaseSensitive;

					// The invocation's second inner expression is taken as the argument list; an
					// invocation with fewer than two inner expressions is never flagged.
					var argList = (expression.InnerExpressions != null && expression.InnerExpressions.Count > 1)
										? expression.InnerExpressions[1]
										: null;
					if (argList == null) 
					{
						return false;
					}

					var targetExpression = expression.FindByType(ExpressionType.MemberAccess);
					if (targetExpression != null)
					{
						var parentType = targetExpression.ParentType;
						var identifiers = targetExpression.Identifiers;
						if (identifiers != null && identifiers.Count > 0)
						{
							// Only the first identifier of the member access is matched by name,
							// ignoring case, before the costlier resolution to a definition.
							var identifier = identifiers.FirstItem;
							if (identifier != null && IsRequiredMethod(identifier.Name) >= 0)
							{
								var definition = RuleUtilities.ResolveIdentifierDefinition(identifier, targetExpression, parentType as IClassBase, true);
								if (definition != null)
								{
									var def = definition as IMethod;
									if (def != null)
									{
										var clsInterface = def.Parent as IClassInterface;
										// The culture comparison is case-sensitive, so the
										// declaring type must be spelled exactly System.String;
										// methods with the same names on other types are not
										// flagged.
										if (clsInterface != null && String.Compare(clsInterface.FullyQualifiedName, "System.String", StringComparison.InvariantCulture) == 0)
										{
											if (IsInvariantStringComparisonAlreadyPresented(def.Parameters, argList, isCaseSensitive))
											{
												// The fields are updated only if the base class
												// accepts the expression as the current element;
												// otherwise Check returns false.
												if (SetElementFromExpression(expression))
												{
													_overloadName = def.FullyQualifiedName;
													return true;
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

		// Returns true once the expression is found, and throws CirCorrectException when the
		// expression or its argument list cannot be obtained.
		private bool Correct_0(IElementInfo elementInfo, string typeToInsert)
		{
			var exprInfo = elementInfo as IExpressionInfo;
			if (exprInfo != null)
			{
				CoExpression expr = null;

				try
				{
					// A lookup failure is logged here and then surfaces as the CirCorrectException
					// below rather than as the original exception.
					expr = CirCodeElementFactory.GetExpression(exprInfo);
				}
				catch (Exception exception)
				{
					UnhandledExceptionManager.LogExceptionHandler("SpecifyStringComparison: ", exception);
				}

				if (expr == null)
				{
					throw new CirCorrectException("Internal error - The expression not found.");
				}

				// This is the same argument-list position that Check inspected, so the rewrite
				// targets the list that was flagged.
				var argListExpression = expr.InnerExpressions[1];
				if (argListExpression == null)
				{
					throw new CirCorrectException("Internal error - The argument list expression not found.");
				}

				// The last argument is dropped and the new comparison appended; for "a, b,
				// StringComparison.InvariantCulture" with option 0 the list becomes "a, b,
				// StringComparison.Ordinal".
				var toInsert = GetCodeToInsert(argListExpression, typeToInsert);

				if (toInsert != null && toInsert.Length > 0)
				{
					var argListExpressionInfo = CirCodeElementInfoFactory.GetExpressionInfo(argListExpression);
					if (argListExpressionInfo != null)
					{
						var parent = CirCodeProxy.GetExpressionMember(expr);
						if (parent != null)
						{
							// The replacement uses the short StringComparison name, so a using for
							// System is added to the type that owns the member containing the
							// call.
							SaveCommandUtilities.InsertUsings("System", CirCodeElementInfoFactory.GetTypeInfo(parent.Parent), exprInfo.ProjectFile);
						}
						argListExpressionInfo.ReplaceCodeBlock(toInsert);
					}
				}

				return true;
			}

			return false;
		}

		// Only these names reach definition resolution; IsRequiredMethod matches them ignoring
		// case and returns the index or -1.
		private static readonly string[] _methodsToCheck = {
		                                                   	"Compare",
		                                                   	"EndsWith",
		                                                   	"Equals",
		                                                   	"IndexOf",
		                                                   	"LastIndexOf",
															"StartsWith"
		                                                   };
		private const string TITLE = "Use ordinal StringComparison";
		private const SeverityLevel SEVERITY = SeverityLevel.Warning;
		private const RuleScopes SCOPES = RuleScopes.Expression;
		private const RuleTargets AVAILABLE_TARGETS = RuleTargets.Expression;

		// Set by IsInvariantStringComparisonAlreadyPresented to the invariant value seen in the
		// call, and passed into the violation description.
		private string _cultureInfoName;

		// Full name of the resolved System.String method; while it is null or empty, both
		// description properties return an empty string.
		private string _overloadName;

        /// <summary>
        /// Initializes a new instance of the <see cref="UseOrdinalStringComparison"/> class.
        /// </summary>
		public UseOrdinalStringComparison()
		{
			Title = TITLE;
			Severity = SEVERITY;
			Targets = AvailableTargets;
			Scopes = SCOPES;
		}

		/// <summary>
		/// Gets the ID of this rule.
		/// </summary>
		/// <value>The ID of this rule.</value>
		public override string ID
		{
			get
			{
				return "GL00006";
			}
		}

		/// <summary>
		/// Gets the available targets.
		/// </summary>
		/// <value>The available targets.</value>
		public override RuleTargets AvailableTargets
		{
			get
			{
				return AVAILABLE_TARGETS;
			}
		}

        /// <summary>
        /// Gets the description of the current violation.
        /// </summary>
        /// <value>The description of the current violation.</value>
        public override string ViolationDescription
        {
            get
            {
                if (Element != null && _overloadName != null && _overloadName.Length > 0)
                {
                    return GetGlobalizationRulesViolationDescription(_overloadName, _cultureInfoName);
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Gets the description of the current possible correction of the violation.
        /// </summary>
        /// <value>The description of the correction.</value>
        public override string CorrectDescription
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

        /// <summary>
        /// Applies the correction (aheals the violation by some way).
        /// </summary>
        /// <param name="correctionOptionIndex">Option from get_CorrectionOptionsList() to perform correction.</param>
        public override bool Correct(int correctionOptionIndex)
		{
			base.Correct(correctionOptionIndex);
			// Indices other than 0 and 1 make no change and return false.
			switch (correctionOptionIndex)
			{
				case 0:
				    return Correct_0(Element, StringComparisonOrdinal);
                case 1:
                    return Correct_0(Element, StringComparisonOrdinalIgnoreCase);
			}
			return false;
		}

		private int IsRequiredMethod(string methodName)
		{
			if (methodName != null)
			{
				for (int i = _methodsToCheck.Length, j = 0; j < i; j++)
				{
					if (_methodsToCheck[j].Equals(methodName, StringComparison.OrdinalIgnoreCase))
					{
						return j;
					}
				}
			}
			return -1;
		}

		private bool IsInvariantStringComparisonParameter(IParameter parameter)
		{
			if (parameter != null && parameter.ReturnType != null)
			{
				string typeName = parameter.ReturnType.FullyQualifiedName;
				if (typeName != null)
				{
					if (typeName.Equals(StringComparisonFullName, StringComparison.OrdinalIgnoreCase))
					{
						return true;
					}
				}
			}
			return false;
		}

		// Returns true only when the overload's last parameter is System.StringComparison and the
		// call's last argument text ends with an invariant-culture member name. The text must be
		// strictly longer than the suffix, so an argument exactly equal to the suffix is not
		// counted. "StringComparison.InvariantCulture" hits the first test and returns at once;
		// "StringComparison.InvariantCultureIgnoreCase" fails it, since it ends in IgnoreCase, and
		// is caught by the second.
		private bool IsInvariantStringComparisonAlreadyPresented(ParameterCollection parameters, CoExpression argumentListExpression, bool isCaseSensitive)
		{
			bool isPresentedAlready = false;
			if (parameters != null)
			{
				var paramCount = parameters.Count;
				if (paramCount > 0)
				{

					// Only the overload's last parameter is examined, matching the position from
					// which the call's last argument is read.
					var lastParam = parameters[paramCount - 1];
					if (IsInvariantStringComparisonParameter(lastParam))
					{
						if (argumentListExpression != null && argumentListExpression.InnerExpressions != null
								&& argumentListExpression.InnerExpressions.Count > 0)
						{
							// The argument text comes from the call's last inner expression,
							// whatever number of parameters the overload declares.
							var lastExpInParam = argumentListExpression.InnerExpressions[argumentListExpression.InnerExpressions.Count - 1];
							if (lastExpInParam != null)
							{
								string lastExpStr = lastExpInParam.ToString();
								if (!string.IsNullOrEmpty(lastExpStr))
								{
									if (lastExpStr.Length > "InvariantCulture".Length)
									{
										if (lastExpStr.EndsWith("InvariantCulture", isCaseSensitive ? StringComparison.InvariantCulture : StringComparison.InvariantCultureIgnoreCase))
										{
											_cultureInfoName = StringComparisonInvariantCulture;
											return true;
										}
									}
									if (lastExpStr.Length > "InvariantCultureIgnoreCase".Length)
									{
										if (lastExpStr.EndsWith("InvariantCultureIgnoreCase", isCaseSensitive ? StringComparison.InvariantCulture : StringComparison.InvariantCultureIgnoreCase))
										{
											_cultureInfoName = StringComparisonInvariantCultureIgnoreCase;
											isPresentedAlready = true;
										}
									}

								}
							}
						}
					}
				}
			}
			return isPresentedAlready;
		}

		private bool CompareParameters(ParameterCollection parameters, ParameterCollection parametersWithStringComparison, bool isCaseSensitive)
		{
			if (parameters.Count == 0)
			{
				return true;
			}
			for (int i = parameters.Count, j = 0; j < i; j++)
			{
				var par1 = parameters[j];
				var par2 = parametersWithStringComparison[j];
				if (par1 != null && par1.ReturnType != null && par2 != null && par2.ReturnType != null)
				{
					string par1Type = par1.ReturnType.FullyQualifiedName;
					string par2Type = par2.ReturnType.FullyQualifiedName;
					if (par1Type != null && par2Type != null)
					{
						if (!par1Type.Equals(par2Type, StringComparison.Ordinal))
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

		private string GetCodeToInsert(CoExpression argumentListExpression, string typeToInsert)
		{
			var sb = new StringBuilder(100);
			int i;
			// The loop stops at Count - 1 so the existing last argument is left out; the remaining
			// arguments are joined with ", ".
			for (i = 0; i < argumentListExpression.InnerExpressions.Count - 1; i++)
			{
				if (sb.Length > 0)
				{
					sb.Append(", ");
				}
				sb.Append(argumentListExpression.InnerExpressions[i]);
			}
			var str = sb.ToString();
			if (str != null && str.Length > 0)
			{
				// With no other arguments the result is only the new comparison, for example
				// "StringComparison.OrdinalIgnoreCase".
				return str + ", " + typeToInsert;
			}
			return typeToInsert;
		}
	

		private bool ProcessExpression(CoExpression expression)
		{
			Element = CirCodeElementInfoFactory.GetExpressionInfo(expression);
			CoExpression expr = null;

			try
			{
				expr = CirCodeElementFactory.GetExpression(Element as IExpressionInfo);
			}
			catch (Exception)
			{
			}

			if (expr == null || expr != expression)
			{
				return false;
			}
			return true;
		}

	}
}
