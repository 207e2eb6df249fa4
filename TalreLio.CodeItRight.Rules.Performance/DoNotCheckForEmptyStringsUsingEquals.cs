using System;
using System.Diagnostics.CodeAnalysis;
// Sdk
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Core.Exceptions;
using Reflection = TalreLio.CodeItRight.Sdk.Core.Reflection;
using System.Globalization;
using System.Reflection;
using System.Resources;

namespace TalreLio.CodeItRight.Rules.Performance
{
    /// <summary>
    /// Use Length or IsNullOrEmpty instead of Equals to test whether a string is the empty string ("").
    /// Calling String.Equals to test whether a string is the empty string ("") can perform poorly. You can 
    /// test more efficiently for the empty string by using the String.Length property or by using the 
    /// "IsNullOrEmpty" method.
    /// </summary>
    [Serializable]
    [Category("TalreLio.Performance")]
    [FxCopMapping("Microsoft.Performance", new string[] { "CA1820:TestForEmptyStringsUsingStringLength" })]
    [ModificationDate("08/23/2010")]
    public class DoNotCheckForEmptyStringsUsingEquals : TalreLioPerformanceRuleBase
    {
        #region Inits

        private enum CorrectOptions : int
        {
            CheckForNull = 0,
            DoNotCheckForNull = 1
        }

        const string TITLE = "Do not check for empty strings using Equals";
        const SeverityLevel SEVERITY = SeverityLevel.Attention;

        const RuleScopes SCOPES =
            RuleScopes.WebDefaultPublic | RuleScopes.WebDefaultProtected | RuleScopes.WebDefaultPrivate | RuleScopes.WebDefaultFriend | RuleScopes.WebDefaultInternal |
            RuleScopes.DefaultPublic | RuleScopes.DefaultProtected | RuleScopes.DefaultPrivate | RuleScopes.DefaultFriend | RuleScopes.DefaultInternal |
            RuleScopes.InWeb;

        const RuleTargets AVAILABLE_TARGETS =
            RuleTargets.Expressions;

        // Set as a side effect of IsComparedWithEmptyString during Check. It is read later by
        // AutoCorrectionOptions, CorrectDescription and GetCorrectPattern, so those only reflect
        // the most recent Check on this instance. A "" literal on the right-hand side of == or !=
        // sets it to CheckForNull, as String.Empty does.
        CorrectOptions _options;
        #endregion

        #region Properties

        /// <summary>
        /// Gets the automatic correction options.
        /// </summary>
        /// <value>The automatic correction options.</value>
        public override string[] AutoCorrectionOptions
        {
            get
            {
                // get the 'IExpression' instance
                if(base.Element != null)
                {
                    Reflection.IExpressionInfo expressionInfo = base.Element as Reflection.IExpressionInfo;
                    if (expressionInfo != null)
                    {
                        // provide correction options
                        if (_options == CorrectOptions.CheckForNull)
                        {
                            // These three options map to Correct cases 0 to 2. Case 2 exists only
                            // in this list; the two-entry list below covers indexes 0 and 1.
                            return new string[]
                            {
                                "Change the comparison to use the \"IsNullOrEmpty(System.String)\" method and test for the null string",
                                "Change the comparison to use the Length property and test for the null string",
                                "Change the comparison to use the \"IsNullOrEmpty(System.String)\" method"
                            };
                        }
                        else
                        {
                            return new string[]
                            {
                                "Change the comparison to use the \"IsNullOrEmpty(System.String)\" method",
                                "Change the comparison to use the Length property"
                            };
                        }
                    }
                }

                return new string[0];
            }
        }
        #endregion

        #region Public methods

        /// <summary>
        /// Checks the violated element using the specified <see cref="TalreLio.CodeItRight.Sdk.Core.Reflection.IElementInfo"/> instance.
        /// </summary>
        /// <param name="element">The <see cref="TalreLio.CodeItRight.Sdk.Core.Reflection.IElementInfo"/> instance to analyse.</param>
        /// <returns>True if the instance is violated, otherwise false.</returns>
        public override bool Check(Reflection.IElementInfo element)
        {
            CodeObjectModel.Reflection.IExpression expression = null;
            // get the expression to analyse
            Reflection.IExpressionElementInfo expressionInfo = element as Reflection.IExpressionElementInfo;
            if (expressionInfo != null)
            {
                expression = expressionInfo.Expression;
            }
            else
            {
                // get the IExpressionInfo instance
                Reflection.IExpressionInfo expressionEX = element as Reflection.IExpressionInfo;
                if (expressionEX != null)
                {
                    expression = Sdk.CodeElementFactory.GetExpression(expressionEX);
                }
            }
            // check the expression instance
            if (expression != null)
            {
                // if is a equality or a inequality operation
                if (expression.ExpressionType == CodeObjectModel.Reflection.ExpressionType.Equal
                    || expression.ExpressionType == CodeObjectModel.Reflection.ExpressionType.NotEqual
                    || expression.ExpressionType == CodeObjectModel.Reflection.ExpressionType.Invocation)
                {
                    // Identifiers are compared case-sensitively unless the project says otherwise.
                    bool caseSensitive = true;
                    // get the language
                    if (expression.Unit != null && expression.Unit.Project != null)
                    {
                        caseSensitive = expression.Unit.Project.CaseSensitive;
                    }
                    // check an equality to the empty string
                    if (IsComparedWithEmptyString(expression, caseSensitive))
                    {
                        // Element is replaced with an info object built from the matched
                        // expression. The round trip below confirms that this info resolves back
                        // to the same expression instance. If it does not, the violation is
                        // dropped, so Correct never rewrites a different node.
                        base.Element = Sdk.CodeElementInfoFactory.GetExpressionInfo(expression);

                        CodeObjectModel.Reflection.IExpression expression2 = null;
                        // Any exception from the lookup is swallowed. The null result then counts
                        // as a mismatch and Check returns false.
                        try
                        {
                            expression2 = Sdk.CodeElementFactory.GetExpression((Reflection.IExpressionInfo)Element);
                        }
                        catch (Exception)
                        {
                        }
                        if(expression2 == null || expression2 != expression)
                        {
                            return false;
                        }
                        // Cleared for every violation this rule reports.
                        _canCorrect = false;
                        return true;
                    }
                }
            }

            return false;
        }
        #region Corrections
        private bool Correct(Reflection.IElementInfo elementInfo, int index)
        {
            Reflection.IExpressionInfo expressionInfo = elementInfo as Reflection.IExpressionInfo;
            if (expressionInfo != null)
            {
                #region Exceptions
                CodeObjectModel.Reflection.IExpression expression = null;
                try
                {
                    expression = Sdk.CodeElementFactory.GetExpression(expressionInfo);
                }
                catch (Exception ex)
                {
                    TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogExceptionHandler(
                        "DoNotCheckForEmptyStringsUsingEquals: ", ex);
                }

                if (expression == null)
                {
                    throw new CirCorrectException("Internal error - The expression not found.");
                }

                // The pattern depends on _options from the last Check, and it is fetched before
                // the operand text is parsed.
                string correctPattern = GetCorrectPattern(expression, index);
                #endregion

                #region Obtains the comparison string in the expression
                string comparedWith = null;
                if (expression.ExpressionType == CodeObjectModel.Reflection.ExpressionType.Equal
                    || expression.ExpressionType == CodeObjectModel.Reflection.ExpressionType.NotEqual)
                {
                    // An equality node must have exactly two operands. The left one, at index 0,
                    // is the string being tested.
                    if (expression.InnerExpressions == null || expression.InnerExpressions.Count != 2)
                    {
                        throw new CirCorrectException("Internal error - Invalid equality expression.");
                    }

                    // The text of the left operand becomes the {0} argument of the replacement
                    // pattern.
                    comparedWith = GetExpressionText(expression.InnerExpressions[0]);
                }
                else if (expression.ExpressionType == CodeObjectModel.Reflection.ExpressionType.Invocation)
                {
                    bool caseSensitive = true;

                    if (expression.Unit != null && expression.Unit.Project != null)
                    {
                        caseSensitive = expression.Unit.Project.CaseSensitive;
                    }

                    if (IsEqualsCall(expression, caseSensitive))
                    {
                        CodeObjectModel.Reflection.IExpression expr = GetExpressionByType(
                            expression,
                            CodeObjectModel.Reflection.ExpressionType.MemberAccess
                        );

                        // For x.Equals(""), the member-access node's first child is the receiver
                        // x, and its source text is what gets substituted.
                        if (expr != null
                            && IsExpressionValueEqualsToSpecifiedText(expr, "Equals", caseSensitive)
                            && expr.InnerExpressions != null && expr.InnerExpressions.Count > 0)
                        {
                            comparedWith = GetExpressionText(expr.InnerExpressions[0]);
                        }
                    }
                    else if (IsStringEqualsCall(expression))
                    {
                        CodeObjectModel.Reflection.IExpression expr = GetExpressionByType(
                            expression,
                            CodeObjectModel.Reflection.ExpressionType.MemberAccess
                        );

                        if (expr != null
                            && IsMemberAccessExpressionEqualsToSpecifiedText(expr, "String", "Equals", false)
                            && expression.InnerExpressions != null && expression.InnerExpressions.Count == 2)
                        {
                            // For String.Equals(a, ""), the second inner expression holds the
                            // argument list, and its first entry is the string being tested.
                            CodeObjectModel.Reflection.IExpression expr2 = expression.InnerExpressions[1];
                            if (expr2.InnerExpressions != null && expr2.InnerExpressions.Count == 2)
                            {
                                comparedWith = GetExpressionText(expr2.InnerExpressions[0]);
                            }
                        }
                    }
                    else
                    {
                        // Correct is only reachable after Check has matched one of the two call
                        // shapes. Any other invocation form aborts here instead of producing a
                        // partial rewrite.
                        throw new CirCorrectException("Internal error - Invalid invocation expression.");
                    }
                }
                #endregion

                #region Correction process
                // A null here means the expected node shape was not found. The rewrite is aborted
                // with an exception rather than inserting broken text.
                if (comparedWith == null)
                {
                    throw new CirCorrectException("Internal error - Can't obtain equality expression text.");
                }

                CodeObjectModel.Reflection.IMember expressionMember = Sdk.Core.Utils.ExpressionCommonProxy.GetExpressionMember(expression);
                if (expressionMember != null)
                {
                    // insert using
                    Sdk.Utils.SaveCommandUtilities.InsertUsings("System", Sdk.CodeElementInfoFactory.GetTypeInfo(expressionMember.Parent), expressionInfo.ProjectFile);
                }

                // The pattern is a composite format string whose {0} receives the operand text. A
                // null pattern, returned when no resource fits the language and type, makes
                // string.Format throw ArgumentNullException.
                expressionInfo.ReplaceCodeBlock(string.Format(CultureInfo.InvariantCulture, correctPattern, comparedWith));
                #endregion

                return true;
            }

            return false;
        }
        #endregion
        /// <summary>
        /// Corrects the violated element.
        /// </summary>
        /// <param name="correctionOptionIndex">Index of the correction.</param>
        /// <returns>True if the solution is applied, otherwise false.</returns>
        public override bool Correct(int correctionOptionIndex)
        {
            base.Correct(correctionOptionIndex);

            switch (correctionOptionIndex)
            {
                // Each option index is forwarded unchanged as the resource suffix used by
                // GetCorrectPattern.
                case 0: // "Change the comparison to use the "IsNullOrEmpty(System.String)" method and test for the null string
                    return Correct(this.Element, 0);
                case 1: // "Change the comparison to use the Length property and test for the null string",
                    return Correct(this.Element, 1);
                case 2: // "Change the comparison to use the "IsNullOrEmpty(System.String)" method"
                    return Correct(this.Element, 2);
                default:
                    return false;
            }
        }
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="DoNotCheckForEmptyStringsUsingEquals"/> class with default settings.
        /// </summary>
        public DoNotCheckForEmptyStringsUsingEquals()
            : base()
        {
            this.Title = TITLE;
            this.Severity = SEVERITY;
            this.Targets = AvailableTargets;
            this.Scopes = SCOPES;
        }
        #endregion

        #region Override Properties

        /// <summary>
        /// Gets the unique identifier of the rule.
        /// </summary>
        public override string ID
        {
            get { return "PE00011"; }
        }

        /// <summary>
        /// Gets the available targets for the rule.
        /// </summary>
        public override RuleTargets AvailableTargets
        {
            get { return AVAILABLE_TARGETS; }
        }

        /// <summary>
        /// Gets the violation description.
        /// </summary>
        public override string ViolationDescription
        {
            get
            {
                Reflection.IExpressionInfo expression = base.Element as Reflection.IExpressionInfo;
                if (expression != null)
                {
                    return GetPerformanceRulesViolationDescription();
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Gets the correction description.
        /// </summary>
        public override string CorrectDescription
        {
            get
            {
                Reflection.IExpressionInfo expression = base.Element as Reflection.IExpressionInfo;
                if (expression != null)
                {
                    if (_options == CorrectOptions.CheckForNull)
                    {
                        return GetPerformanceRulesFixDescription(0);
                    }
                    else
                    {
                        return GetPerformanceRulesFixDescription(1);
                    }
                }
                return string.Empty;
            }
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Determines whether the specified expression is compared with empty string.
        /// </summary>
        /// <param name="expression">The <see cref="CodeObjectModel.Reflection.IExpression"/> expression instance to analysis.</param>
        /// <param name="isCaseSensitive">if set to <c>true</c> [is case sensitive].</param>
        /// <returns>
        /// 	<c>true</c> if [is compared with empty string] [the specified expression]; otherwise, <c>false</c>.
        /// </returns>
        private bool IsComparedWithEmptyString(CodeObjectModel.Reflection.IExpression expression, bool isCaseSensitive)
        {
            if (expression.ExpressionType == CodeObjectModel.Reflection.ExpressionType.Invocation)
            {
                // check a Equals to empty string
                if (IsEqualsCall(expression, isCaseSensitive))
                {
                    // For x.Equals(""), x is the receiver of an instance call, so x can never be
                    // null there. The rewrite therefore offers no null test.
                    _options = CorrectOptions.DoNotCheckForNull;
                    return true;
                }
                else if (IsStringEqualsCall(expression))
                {
                    // String.Equals("", Expression)
                    _options = CorrectOptions.CheckForNull;
                    return true;
                }
            }
            else
            {
                CodeObjectModel.Reflection.ExpressionCollection innerExpressions = expression.InnerExpressions;
                if (innerExpressions != null && innerExpressions.Count == 2)
                {
                    // Only the right operand is inspected. "x == \"\"" is matched, but "\"\" == x"
                    // is not.
                    CodeObjectModel.Reflection.IExpression rightExpression = innerExpressions[1];

                    // check empty string ""
                    if (IsEmptyStringLiteralExpression(rightExpression))
                    {
                        _options = CorrectOptions.CheckForNull;
                        return true;
                    }
                    // check String.Empty
                    if (IsEmptyStringConstantExpression(rightExpression))
                    {
                        // Comparing with String.Empty selects the option set that includes a null
                        // test.
                        _options = CorrectOptions.CheckForNull;
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Determines whether the specified expression is empty string literal expression.
        /// </summary>
        /// <param name="expression">The <see cref="CodeObjectModel.Reflection.IExpression"/> expression instance to analysis.</param>
        /// <returns>
        /// 	<c>true</c> if [is empty string literal expression] [the specified expression]; otherwise, <c>false</c>.
        /// </returns>
        private bool IsEmptyStringLiteralExpression(CodeObjectModel.Reflection.IExpression expression)
        {
            CodeObjectModel.Reflection.IExpression expr = GetExpressionByType(expression,
                CodeObjectModel.Reflection.ExpressionType.ObjectInitializer);
            if (expr != null)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Determines whether the specified expression is empty string constant expression.
        /// </summary>
        /// <param name="expression">The <see cref="CodeObjectModel.Reflection.IExpression"/> expression instance to analysis.</param>
        /// <returns>
        /// 	<c>true</c> if [is empty string constant expression] [the specified expression]; otherwise, <c>false</c>.
        /// </returns>
        private bool IsEmptyStringConstantExpression(CodeObjectModel.Reflection.IExpression expression)
        {
            expression = GetExpressionByType(expression, CodeObjectModel.Reflection.ExpressionType.MemberAccess);
            if (expression != null)
            {
                if (IsMemberAccessExpressionEqualsToSpecifiedText(expression, "String", "Empty", false))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Determines whether the specified expression is an Equals call with the empty string.
        /// </summary>
        /// <param name="expression">The <see cref="CodeObjectModel.Reflection.IExpression"/> expression instance to analysis.</param>
        /// <returns>
        /// 	<c>true</c> if [is equals call] [the specified expression]; otherwise, <c>false</c>.
        /// </returns>
        private bool IsEqualsCall(CodeObjectModel.Reflection.IExpression expression, bool isCaseSensitive)
        {
            CodeObjectModel.Reflection.IExpression expr = GetExpressionByType( expression,
                CodeObjectModel.Reflection.ExpressionType.MemberAccess );

            if (expr != null
                && IsExpressionValueEqualsToSpecifiedText(expr, "Equals", isCaseSensitive)
                && expression.InnerExpressions != null && expression.InnerExpressions.Count > 1)
            {
                CodeObjectModel.Reflection.IExpression expr2 = expression.InnerExpressions[1];

                // check empty string ""
                if (IsEmptyStringLiteralExpression(expr2))
                {
                    return true;
                }

                // check String.Empty
                if (IsEmptyStringConstantExpression(expr2))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Determines whether the specified expression is a string equals.
        /// </summary>
        /// <param name="expression">The <see cref="CodeObjectModel.Reflection.IExpression"/> expression instance to analysis.</param>
        /// <returns><c>true</c> if the specified expression is categorized as a
        /// string equals; otherwise, <c>false</c>.</returns>
        private bool IsStringEqualsCall(CodeObjectModel.Reflection.IExpression expression)
        {
            CodeObjectModel.Reflection.IExpression expr = GetExpressionByType(expression,
                CodeObjectModel.Reflection.ExpressionType.MemberAccess);

            if (expr != null
                && IsMemberAccessExpressionEqualsToSpecifiedText(expr, "String", "Equals", false)
                && expression.InnerExpressions != null && expression.InnerExpressions.Count == 2)
            {
                CodeObjectModel.Reflection.IExpression expr2 = expression.InnerExpressions[1];
                if (expr2.InnerExpressions != null && expr2.InnerExpressions.Count == 2)
                {
                    CodeObjectModel.Reflection.IExpression expr3 = expr2.InnerExpressions[1];

                    // check empty string ""
                    if (IsEmptyStringLiteralExpression(expr3))
                    {
                        return true;
                    }

                    // check String.Empty
                    if (IsEmptyStringConstantExpression(expr3))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Gets the expression by type.
        /// </summary>
        /// <param name="expression">The <see cref="CodeObjectModel.Reflection.IExpression"/> expression instance to analysis.</param>
        /// <param name="type">The expression type.</param>
        /// <returns>A <see cref="CodeObjectModel.Reflection.IExpression"/> value.</returns>
        private static CodeObjectModel.Reflection.IExpression GetExpressionByType(CodeObjectModel.Reflection.IExpression expression, CodeObjectModel.Reflection.ExpressionType type)
        {
            // get the first inner expression of the specified type
            while (expression.InnerExpressions != null && expression.InnerExpressions.Count > 0)
            {
                expression = expression.InnerExpressions[0];
                if (expression.ExpressionType == type)
                {
                    return expression;
                }
            }

            return null;
        }

        /// <summary>
        /// Determines whether the specified expression is member access expression and is equals to the specified text.
        /// </summary>
        /// <param name="expression">The <see cref="CodeObjectModel.Reflection.IExpression"/> expression instance to analysis.</param>
        /// <param name="typeText">The type text.</param>
        /// <param name="memberText">The member text.</param>
        /// <param name="isCaseSensitive">if set to <c>true</c> [is case sensitive].</param>
        /// <returns>
        /// 	<c>true</c> if [is member access expression equals to specified text] [the specified expression]; otherwise, <c>false</c>.
        /// </returns>
        private static bool IsMemberAccessExpressionEqualsToSpecifiedText(CodeObjectModel.Reflection.IExpression expression, string typeText, string memberText, bool isCaseSensitive)
        {
            if (expression != null
            && IsExpressionValueEqualsToSpecifiedText(expression, memberText, isCaseSensitive)
                && expression.InnerExpressions != null && expression.InnerExpressions.Count > 0)
            {
                expression = GetExpressionByType(expression.InnerExpressions[0],
                    CodeObjectModel.Reflection.ExpressionType.PrimitiveExpression);
                // Callers pass false for isCaseSensitive, so "string.Empty" and "String.Empty"
                // both match. The type name is looked up as the first primitive node below the
                // receiver.
                if (expression != null && IsExpressionValueEqualsToSpecifiedText(expression, typeText, isCaseSensitive))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Determines whether the specified CodeObjectModel.Reflection.IExpression instance's value is equals to the specified text.
        /// </summary>
        /// <param name="expression">The <see cref="CodeObjectModel.Reflection.IExpression"/> expression instance to analysis.</param>
        /// <param name="text">The text.</param>
        /// <param name="isCaseSensitive">if set to <c>true</c> [is case sensitive].</param>
        /// <returns>
        /// 	<c>true</c> if the CodeObjectModel.Reflection.IExpression instance's value is 
        /// equals to the specified text; otherwise, <c>false</c>.
        /// </returns>
        private static bool IsExpressionValueEqualsToSpecifiedText(CodeObjectModel.Reflection.IExpression expression, string text, bool isCaseSensitive)
        {
            // Only nodes with exactly one identifier can match. Nodes with zero or several
            // identifiers always return false.
            if (expression.Identifiers != null && expression.Identifiers.Count == 1)
            {
                string id = expression.Identifiers[0].Name;
                // The length test rejects mismatches cheaply before the culture-invariant
                // comparison. Case is ignored only when isCaseSensitive is false.
                if (id != null && text != null && id.Length == text.Length &&
                    string.Compare(id, text, !isCaseSensitive, CultureInfo.InvariantCulture) == 0)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Gets the expression text.
        /// </summary>
        /// <param name="expression">The <see cref="CodeObjectModel.Reflection.IExpression"/> expression instance to analysis.</param>
        /// <returns>A <see cref="System.String"/> value.</returns>
        private string GetExpressionText(CodeObjectModel.Reflection.IExpression expression)
        {
            // The result is empty when the expression has no source region.
            string expressionText = string.Empty;
            if (expression.Region != null)
            {
                expressionText = Sdk.Core.Utils.FileUtilityServiceProxy.GetProjectFileRegionContent(
                    expression.ProjectFile, expression.Region);
            }

            CodeObjectModel.Reflection.ProjectLanguage language = CodeObjectModel.Reflection.ProjectLanguage.CSharp;
            if (expression.Unit != null && expression.Unit.Project != null)
            {
                language = expression.Unit.Project.Language;
            }

            /* Examples:
             * VB: "If Not (arg.ParameterName Is Nothing) Then", "ParameterName Is Nothing"
             * VB: Not ("" = CachePolicyString.ToString()), with "Not" in upper or lower case...
             *      "If Not("" = CachePolicyString.ToString()) Then", "If Not   ("" = CachePolicyString.ToString()) Then"
             * VB: "If ("" = CachePolicyString.ToString()) Then", "If  ("" = CachePolicyString.ToString()) Then"
             */
            if (language == CodeObjectModel.Reflection.ProjectLanguage.VB && expressionText != null)
            {
                expressionText = expressionText.Trim();
                // Strips a leading VB "Not " so that the pattern wraps only the comparison itself.
                // Example: "Not (\"\" = s)" becomes "(\"\" = s)". The length test keeps a bare
                // "Not " from being cut down to nothing.
                if (expressionText.Length > "Not ".Length && expressionText.StartsWith("Not ", StringComparison.OrdinalIgnoreCase))
                {
                    expressionText = expressionText.Substring("Not ".Length);
                }
            }

            return expressionText;
        }

        /// <summary>
        /// Gets the correct pattern.
        /// </summary>
        /// <param name="expression">The <see cref="CodeObjectModel.Reflection.IExpression"/> expression instance to analysis.</param>
        /// <param name="index">The index.</param>
        /// <returns>A <see cref="System.String"/> value.</returns>
        private string GetCorrectPattern(CodeObjectModel.Reflection.IExpression expression, int index)
        {
            // get the language
            CodeObjectModel.Reflection.ProjectLanguage language = CodeObjectModel.Reflection.ProjectLanguage.CSharp;
            // The language defaults to C# when the expression has no unit or project.
            if (expression.Unit != null && expression.Unit.Project != null)
            {
                language = expression.Unit.Project.Language;
            }

            // Resource names combine a base name (chosen by the expression type and language) with
            // the correction index. Example: TestForEmptyStringsUsingEqualsCSharpPattern_1.
            ResourceManager manager = new ResourceManager(
                "TalreLio.CodeItRight.Rules.Performance.Resources.Strings", GetType().Assembly
            );

            if (language == CodeObjectModel.Reflection.ProjectLanguage.CSharp)
            {
                if (_options == CorrectOptions.CheckForNull)
                {
                    // With a null test, the option index is used directly as the resource suffix,
                    // so indexes 0 to 2 map to suffixes _0 to _2.
                    if (expression.ExpressionType == CodeObjectModel.Reflection.ExpressionType.Equal)
                    {
                        return manager.GetString("TestForEmptyStringsUsingEqualsCSharpPattern_" + index);
                    }
                    else if (expression.ExpressionType == CodeObjectModel.Reflection.ExpressionType.NotEqual)
                    {
                        return manager.GetString("TestForEmptyStringsUsingNonEqualsCSharpPattern_" + index);
                    }
                    else if (expression.ExpressionType == CodeObjectModel.Reflection.ExpressionType.Invocation)
                    {
                        return manager.GetString("TestForEmptyStringsUsingEqualsCSharpPattern_" + index);
                    }
                }
                else
                {
                    // Without a null test, option indexes 0 and 1 map to resource suffixes 2 and
                    // 3. Example: choosing the Length property (index 1) loads pattern _3.
                    if (index == 0)
                    {
                        return manager.GetString("TestForEmptyStringsUsingEqualsCSharpPattern_" + 2);
                    }
                    else if (index == 1)
                    {
                        return manager.GetString("TestForEmptyStringsUsingEqualsCSharpPattern_" + 3);
                    }
                }
            }
            else if (language == CodeObjectModel.Reflection.ProjectLanguage.VB)
            {
                if (_options == CorrectOptions.CheckForNull)
                {
                    if (expression.ExpressionType == CodeObjectModel.Reflection.ExpressionType.Equal)
                    {
                        // VB parses "Not (a = \"\")" as an Equal node, so the leading "Not " in
                        // the source text is what selects the non-equals pattern.
                        string text = expression.ToString();
                        if (text != null)
                        {
                            text = text.Trim();
                            if (text.Length > "Not ".Length && text.StartsWith("Not ", StringComparison.OrdinalIgnoreCase))
                            {
                                return manager.GetString("TestForEmptyStringsUsingNonEqualsVBPattern_" + index);
                            }
                        }
                        return manager.GetString("TestForEmptyStringsUsingEqualsVBPattern_" + index);
                    }
                    else if (expression.ExpressionType == CodeObjectModel.Reflection.ExpressionType.NotEqual)
                    {
                        return manager.GetString("TestForEmptyStringsUsingNonEqualsVBPattern_" + index);
                    }
                    else if (expression.ExpressionType == CodeObjectModel.Reflection.ExpressionType.Invocation)
                    {
                        return manager.GetString("TestForEmptyStringsUsingEqualsVBPattern_" + index);
                    }
                }
                else
                {
                    if (index == 0)
                    {
                        return manager.GetString("TestForEmptyStringsUsingEqualsVBPattern_" + 2);
                    }
                    else if (index == 1)
                    {
                        return manager.GetString("TestForEmptyStringsUsingEqualsVBPattern_" + 3);
                    }
                }
            }
            // Reached for languages other than C# and VB, for expression types with no matching
            // branch, or for an index above 1 without a null test.
            return null;
        }

        #endregion
    }
}
