using System;
using System.Globalization;
using TalreLio.CodeItRight.Sdk;
using TalreLio.CodeItRight.Sdk.Core.Exceptions;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Utils;
using TalreLio.CodeObjectModel;
using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.CodeItRight.Rules.Globalization
{
	/// <summary>
	/// Represents the rule that determines which external methods have string parameters that do not specify marshaling information. Such a method requires explicit marshaling information for accurate interoperation between managed and unmanaged code.
	/// </summary>
	[Serializable]
	[ModificationDate("12/20/2014")]
	[FxCopMapping("Microsoft.Globalization", new[] { "CA2101:SpecifyMarshalingForPInvokeStringArguments" })]
	[Category("TalreLio.Globalization")]
	public class SpecifyMarshalingForPInvokeStringArguments :
		TalreLioGlobalizationRuleBase
	{
		private const string CharSet = "CharSet";
		private const string CharSetUnicode = "CharSet.Unicode";
        /// <summary>
        /// The parameter information instance which wrongly does not specify marshaling information. Such a method requires explicit marshaling information for accurate interoperation between managed and unmanaged code.
        /// </summary>
		private IParameterInfo _parameterInfo;
        /// <summary>
        /// The parameter name which wrongly does not specify marshaling information. Such a method requires explicit marshaling information for accurate interoperation between managed and unmanaged code.
        /// </summary>
		private string _parameterName;
		private const string TITLE = "Specify marshaling for P/Invoke string arguments";
		private const SeverityLevel SEVERITY = SeverityLevel.CriticalWarning;
		private const RuleScopes SCOPES = RuleScopes.Method;
		
		private const RuleTargets AVAILABLE_TARGETS = RuleTargets.Method;

        /// <summary>
        /// Gets the automatic correction options.
        /// </summary>
        /// <value>The automatic correction options.</value>
		public override string[] AutoCorrectionOptions
		{
		    get
		    {
                if (Element != null)
		       	{
                    return new[] 
                    {
                        "Marshal parameter as Unicode, by setting DllImport.CharSet to CharSet.Unicode",
                    };				
		       	}
		       return new string[0];
		    }
		}

        /// <summary>
        /// Checks the specified element.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <returns><c>true</c> if the element violates this rule, <c>false</c> otherwise.</returns>
		public override bool Check(IElementInfo element)
		{
			// The attribute is looked up by this full name, with the method's own case
			// sensitivity.
			string assemblyRegEx = @"System.Runtime.InteropServices.DllImportAttribute";
            IMethodInfo methodInfo = element as IMethodInfo;
			// Only extern declarations are checked; any other element is never flagged.
			if (methodInfo != null && methodInfo.IsExtern)
			{
				IParameterInfo[] parameters = methodInfo.GetParameters();
				if (parameters != null && parameters.Length > 0)
				{
					int length = parameters.Length;
					for (int i = 0; i < length; i++)
					{
						var parameter = parameters[i];
						if (parameter.ReturnType != null)
						{
							// The string test ignores case, so "system.string" also counts as a
							// text parameter.
							if (NamingRuleUtilities.StringCaseInsensitiveCompare(parameter.ReturnType.FullyQualifiedName, "System.String") == true)
							{
								// The attribute is fetched inside the loop, so the first string
								// parameter that leads to a match is the one reported; later
								// parameters are not examined.
								IAttributeInfo attribute = RuleUtilities.GetAttribute(methodInfo, assemblyRegEx, methodInfo.CaseSensitive);
								if (attribute != null)
								{
                                    // Named arguments such as CharSet = ... are read from the
                                    // positional list; if the list is not an expression array,
                                    // nothing is flagged.
                                    var expressions = attribute.GetPositionalArguments() as IExpression[];
                                    if (expressions != null)
									{
                                        for (int j = expressions.Length, k = 0; k < j; k++)
										{
											IExpression exp = expressions[k];
											// Only an argument holding an assignment can name
											// CharSet; plain positional arguments such as the
											// library name yield null here and are skipped.
											IExpression namedExp = exp.FindByType(ExpressionType.Assignment);
											if (namedExp != null)
											{
												// The assignment must split into exactly a target
												// and a value; any other shape is skipped.
												if (namedExp.InnerExpressions != null &&
													namedExp.InnerExpressions.Count == 2)
												{
													bool isCaseSens = methodInfo.CaseSensitive;

													string expression1 = namedExp.InnerExpressions[0].ToString();
													// The target matches either the bare name "CharSet"
													// or any qualified name ending in ".CharSet"; the
													// length check keeps ".CharSet" itself from passing
													// alone.
													if (!string.IsNullOrEmpty(expression1) && (0 == String.Compare(expression1, CharSet, !isCaseSens) ||
													    (expression1.Length >= CharSet.Length + 1 && expression1.EndsWith(".CharSet", !isCaseSens, CultureInfo.InvariantCulture))))
													{
														string expression2 = namedExp.InnerExpressions[1].ToString();
														if (!string.IsNullOrEmpty(expression2))
														{
															// A value without "CharSet." (for example a constant
															// or a variable) is not flagged, so only explicit
															// enum members are judged.
															int pos = expression2.IndexOf("CharSet.");
                                                            if (pos >= 0)
															{
                                                                string charSetVal = expression2.Substring(pos);
																// The first test alone is true for any value other
																// than exactly "CharSet.Unicode", so CharSet.Ansi
																// and CharSet.Auto are flagged; the later tests only
																// add cases with the same result.
																if (0 != String.Compare(charSetVal, CharSetUnicode, !isCaseSens) ||
																    charSetVal.Length < CharSetUnicode.Length || !charSetVal.EndsWith(CharSetUnicode, !isCaseSens, CultureInfo.InvariantCulture))
																{
																	// The match is kept in fields because
																	// ViolationDescription, CorrectDescription and
																	// Correct_0 read it after Check returns; the fields
																	// are not cleared on a later false result.
																	_parameterInfo = parameter;
																	_parameterName = parameter.Name;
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
						}
					}
				}
			}
			return false;
		}

		// Relies on state left by Check: without a prior hit _parameterInfo is null and nothing is
		// changed.
		private bool Correct_0(IElementInfo elementInfo)
		{
			if (elementInfo != null &&_parameterInfo != null)
			{
				// The CharSet value is searched again here, rather than stored by Check, because
				// the fix needs the value expression itself.
				IExpression charSetExpression = GetCharSetExpression(elementInfo as IMethodInfo, _parameterInfo);
				if (charSetExpression != null)
				{
					string codeToInsert = GetCodeToInsert(charSetExpression);	
					if (!string.IsNullOrEmpty(codeToInsert))
					{
						// Only the value of the CharSet assignment is rewritten; the rest of the
						// attribute text stays as written.
						RuleUtilities.ReplaceExpressionCode(charSetExpression, codeToInsert);
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="SpecifyMarshalingForPInvokeStringArguments"/> class.
		/// </summary>
		public SpecifyMarshalingForPInvokeStringArguments()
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
				return "GL00007";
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
				if (Element != null)
				{
				    IMethodInfo methodInfo = Element as IMethodInfo;
					if (methodInfo != null && _parameterName != null)
					{
						return GetGlobalizationRulesViolationDescription(methodInfo.DisplayName, _parameterName);
					}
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
                if (Element != null && _parameterName != null)
				{
					return GetGlobalizationRulesFixDescription(_parameterName);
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
			// The base call runs before the option is chosen, so it also runs for an unknown index
			// that then returns false.
			base.Correct(correctionOptionIndex);
			switch (correctionOptionIndex)
			{
				
				case 0:
					return Correct_0(Element);
			}
			return false;
		}

	
        /// <summary>
        /// Gets the char set expression.
        /// </summary>
        /// <param name="methodInfo">The method info.</param>
        /// <param name="parameterInfo">The parameter info.</param>
        /// <returns>IExpression.</returns>
		private IExpression GetCharSetExpression(IMethodInfo methodInfo, IParameterInfo parameterInfo)
		{
			// Must match the name used in Check, or a flagged method would find no expression to
			// fix.
			string assemblyRegEx = @"System.Runtime.InteropServices.DllImportAttribute";
		    IAttributeInfo attribute = RuleUtilities.GetAttribute(methodInfo, assemblyRegEx, methodInfo.CaseSensitive);
			if (attribute != null)
			{
                var expressions = attribute.GetPositionalArguments() as IExpression[];
                if (expressions != null)
				{
                    for (int j = expressions.Length, k = 0; k < j; k++)
					{
						IExpression exp = expressions[k];
						IExpression namedExp = exp.FindByType(ExpressionType.Assignment);
						if (namedExp != null)
						{
							if (namedExp.InnerExpressions != null &&
								namedExp.InnerExpressions.Count == 2)
							{
								bool isCaseSens = methodInfo.CaseSensitive;

								string expression1 = namedExp.InnerExpressions[0].ToString();
								if (!string.IsNullOrEmpty(expression1) && (0 == String.Compare(expression1, CharSet, !isCaseSens) ||
									(expression1.Length >= CharSet.Length + 1 && expression1.EndsWith(".CharSet", !isCaseSens, CultureInfo.InvariantCulture))))
								{
									string expression2 = namedExp.InnerExpressions[1].ToString();
									if (!string.IsNullOrEmpty(expression2))
									{
										int pos = expression2.IndexOf("CharSet.");
                                        if (pos >= 0)
										{
                                            string charSetVal = expression2.Substring(pos);
											// Same test as in Check, so the expression returned
											// here is the one that caused the violation.
											if (0 != String.Compare(charSetVal, CharSetUnicode, !isCaseSens) ||
												charSetVal.Length < CharSetUnicode.Length || !charSetVal.EndsWith(CharSetUnicode, !isCaseSens, CultureInfo.InvariantCulture))
											{
												return namedExp.InnerExpressions[1];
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

        // Returns null if the new code does not need to be inserted.

        /// <summary>
        /// Gets the code to insert.
        /// </summary>
        /// <param name="expression">The expression.</param>
        /// <returns>System.String.</returns>
		private static string GetCodeToInsert(IExpression expression)
		{
			// Keeps any prefix before the last "CharSet." and swaps only the member:
			// "System.Runtime.InteropServices.CharSet.Ansi" becomes
			// "System.Runtime.InteropServices.CharSet.Unicode".
			string toReturn = expression.ToString();
			if (!string.IsNullOrEmpty(toReturn))
			{
                int pos = toReturn.LastIndexOf("CharSet.");
                if (pos >= 0)
				{
                    return toReturn.Substring(0, pos) + CharSetUnicode;
				}
			}
			// Returns null when the value holds no "CharSet.", and Correct_0 then leaves the code
			// as is.
			return null;
		}
	}
}
