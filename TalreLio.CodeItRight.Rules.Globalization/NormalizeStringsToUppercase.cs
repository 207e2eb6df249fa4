/*
 * Flags invocation expressions that resolve to System.String.ToLowerInvariant, or to
 * System.String.ToLower with a single argument whose last identifier is InvariantCulture. Check
 * first matches the called member's first identifier against the short name, using the project's
 * case sensitivity. Only then does it resolve the invocation and compare the method's fully
 * qualified name. On a hit, it makes the member-access expression the rule's Element and stores
 * the matched method name. ViolationDescription and CorrectDescription read that stored name, and
 * they return empty text while Element is null. No automatic correction is offered, because
 * Correct and CanCorrect both return false.
 */
using TalreLio.CodeItRight.Sdk;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Core.Utils;
using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.CodeItRight.Rules.Globalization
{
    /// <summary>
    /// CA1308:NormalizeStringsToUppercase
    /// </summary>
    [System.Serializable]
    [CategoryAttribute("TalreLio.Globalization")]
    [FxCopMapping("Microsoft.Globalization", "CA1308:NormalizeStringsToUppercase")]
    [ModificationDate("12/16/2014")]
    public class NormalizeStringsToUppercase : TalreLioGlobalizationRuleBase
    {
        /// <summary>
        /// The full names are compared case-sensitively with the resolved method's
        /// FullyQualifiedName, while the short names are compared with the first identifier
        /// according to the project's case sensitivity.
        /// </summary>
        private const string ToLowerInvariantFullName = "System.String.ToLowerInvariant";
        private const string ToLowerInvariantName = "ToLowerInvariant";
        private const string ToUpperInvariantName = "ToUpperInvariant";
        private const string ToLowerFullName = "System.String.ToLower";
        private const string ToLowerName = "ToLower";
        private const string ToUpperName = "ToUpper";
        /// <summary>
        /// Compared only with the last identifier of the argument's member access, so the qualifier
        /// in front of it is never checked.
        /// </summary>
        private const string InvariantCulture = "InvariantCulture";
        private const string TITLE = "Normalize strings to uppercase";
        private const SeverityLevel SEVERITY = SeverityLevel.Warning;
        private const RuleScopes SCOPES = RuleScopes.All;
        private const RuleTargets AVAILABLE_TARGETS = RuleTargets.Expression;

        /// <summary>
        /// Set together with _methodName when Check reports a violation.
        /// </summary>
        private IMemberInfo _parentMemberInfo;
        /// <summary>
        /// Holds ToLowerInvariantName or ToLowerName after a hit. It becomes the format argument of
        /// the violation description and selects the suggested replacement.
        /// </summary>
        private string _methodName;

        /// <summary>
        /// CA1308:NormalizeStringsToUppercase
        /// </summary>
        public NormalizeStringsToUppercase()
        {
            Title = TITLE;
            Severity = SEVERITY;
            // Reads the AvailableTargets override, so the rule targets expressions.
            Targets = AvailableTargets;
            Scopes = SCOPES;
        }

        /// <summary>
        /// Gets the rule ID.
        /// </summary>
        /// <value>The rule ID.</value>
        public override string ID
        {
            get
            {
                // Fixed identifier reported for this rule.
                return "GL00004";
            }
        }

        /// <summary>
        /// Gets the available targets.
        /// </summary>
        /// <value>The available targets.</value>
        public override RuleTargets AvailableTargets
        {
            get { return AVAILABLE_TARGETS; }
        }

        /// <summary>
        /// Gets the violation description.
        /// </summary>
        /// <value>The violation description.</value>
        public override string ViolationDescription
        {
            get
            {
                if (Element != null)
                {
                    // The stored method name is passed as the only format argument for the
                    // resource looked up by this class's name.
                    return GetGlobalizationRulesViolationDescription(_methodName);
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// Gets the correct description.
        /// </summary>
        /// <value>The correct description.</value>
        public override string CorrectDescription
        {
            get
            {
                if (Element != null)
                {
                    // Maps the flagged call to its upper-case counterpart: ToLowerInvariant
                    // becomes ToUpperInvariant, and any other stored name, in practice ToLower,
                    // becomes ToUpper.
                    string methodName = (_methodName == ToLowerInvariantName) ? ToUpperInvariantName : ToUpperName;
                    return GetGlobalizationRulesFixDescription(methodName);
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// Corrects the specified correction option index.
        /// </summary>
        /// <param name="correctionOptionIndex">Index of the correction option.</param>
        /// <returns></returns>
        public override bool Correct(int correctionOptionIndex)
        {
            // No automatic correction is made for any index, including the single entry in
            // AutoCorrectionOptions.
            return false;
        }

        /// <summary>
        /// Gets a value indicating whether this <see cref="TalreLio.CodeItRight.Sdk.Rules.TalreLioRuleBase"/> skips on check all. This may result in faster overall execution time of CodeIt.Right.
        /// </summary>
        /// <value><c>true</c> if skip on check all; otherwise, <c>false</c>.</value>
        public override bool SkipOnCheckAll
        {
            // Returns true for this rule, which the base documents as possibly making a full run
            // faster.
            get { return true; }
        }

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
                    // One suggestion, offered only while an element is set.
                    return new[] { "Convert string to uppercase manually" };
                }
                else
                {
                    return new string[0];
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this rule can correct. This value refers to automatic correction, not to correction with suggestions.
        /// </summary>
        /// <value><c>true</c> if this rule can correct; otherwise, <c>false</c>.</value>
        public override bool CanCorrect
        {
            get
            {
                // The getter reports false whatever the setter stored through base.CanCorrect.
                return false;
            }
            set
            {
                base.CanCorrect = value;
            }
        }

        /// <summary>
        /// Checks the specified element.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <returns>True if the element violates the rule, else False.</returns>
        public override bool Check(IElementInfo element)
        {
            IExpression expression = GetExpressionFromElement(element);
            // Any expression that is not an invocation, or a null expression, falls through to
            // return false.
            if (expression != null && expression.ExpressionType == ExpressionType.Invocation)
            {
                // string.Compare receives !caseSensitive as ignoreCase, so in a case-insensitive
                // project the name "tolowerinvariant" also passes the name check.
                bool caseSensitive = expression.Unit.Project.CaseSensitive;
                // Retrieve the identifier for the called member
                IExpression calledMemberIdentifierExpression = expression.FindByType(ExpressionType.MemberAccess);
                // Without a member access inside the invocation there is no called name to test,
                // and no violation.
                if (calledMemberIdentifierExpression != null)
                {
                    IdentifierCollection methodIdentifiers = calledMemberIdentifierExpression.Identifiers;
                    if (methodIdentifiers != null)
                    {
                        if (methodIdentifiers.Count > 0)
                        {
                            // Check treats the first identifier as the called member's name.
                            IIdentifier firstIdentifier = methodIdentifiers.FirstItem;
                            if (firstIdentifier != null)
                            {
                                // The name test comes before EvaluateInvocation, so the evaluator
                                // runs only for candidate names.
                                if (string.Compare(firstIdentifier.Name, ToLowerInvariantName, !caseSensitive) == 0)
                                {
                                    // We found a method named "ToLowerInvariant"
                                    IMethod resolvedMethod = ExpressionEvaluatorProxy.EvaluateInvocation(
                                        expression,
                                        caseSensitive);

                                    // An invocation that cannot be resolved is not flagged, even
                                    // when its name matches.
                                    if (resolvedMethod != null)
                                    {
                                        // Resolving first ensures that a method named
                                        // ToLowerInvariant on some other type is not flagged,
                                        // because its full name differs.
                                        if (string.Compare(resolvedMethod.FullyQualifiedName, ToLowerInvariantFullName) == 0)
                                        {
                                            // We found a violation
                                            if (SetElementFromExpression(calledMemberIdentifierExpression))
                                            {
                                                // The stored name is set before returning true,
                                                // because the description properties read it
                                                // afterwards.
                                                _methodName = ToLowerInvariantName;
                                                _parentMemberInfo = CodeElementInfoFactory.GetMemberInfo(calledMemberIdentifierExpression.ParentMember);
                                                return true;
                                            }
                                            else
                                            {
                                                // Problems with element info
                                                return false;
                                            }
                                        }
                                    }
                                }

                                // This test is also reached when the ToLowerInvariant branch found
                                // no violation, but the two names differ, so at most one branch
                                // can match.
                                if (string.Compare(firstIdentifier.Name, ToLowerName, !caseSensitive) == 0)
                                {
                                    // We found a method named "ToLower"
                                    IMethod resolvedMethod = ExpressionEvaluatorProxy.EvaluateInvocation(
                                        expression,
                                        caseSensitive);

                                    if (resolvedMethod != null)
                                    {
                                        // A call to ToLower that takes no argument, or that passes
                                        // a culture other than one named InvariantCulture,
                                        // resolves here but is not flagged.
                                        if (string.Compare(resolvedMethod.FullyQualifiedName, ToLowerFullName) == 0)
                                        {
                                            // The method name matches - now we have to check if we have the CultureInfo.InvariantCulture parameter as the only parameter
                                            IExpression argumentsExpression = (expression.InnerExpressions != null && expression.InnerExpressions.Count > 1) ? expression.InnerExpressions[1] : null;
                                            // InnerExpressions[1] is taken as the argument list,
                                            // and Count == 1 demands exactly one argument. For
                                            // s.ToLower(CultureInfo.InvariantCulture), that list
                                            // holds the single CultureInfo.InvariantCulture
                                            // expression.
                                            if (argumentsExpression != null && 
                                                argumentsExpression.InnerExpressions != null && 
                                                argumentsExpression.InnerExpressions.Count == 1)
                                            {
                                                // The only argument is examined for a member-access
                                                // expression.
                                                IExpression argumentExpression = argumentsExpression.InnerExpressions[0];
                                                // For CultureInfo.InvariantCulture, the member
                                                // access ends in the identifier InvariantCulture.
                                                // When no member access is found, nothing is
                                                // flagged.
                                                IExpression cultureInfoPrimaryExpression = argumentExpression.FindByType(ExpressionType.MemberAccess);
                                                if (cultureInfoPrimaryExpression != null &&
                                                    cultureInfoPrimaryExpression.Identifiers != null &&
                                                    cultureInfoPrimaryExpression.Identifiers.Count > 0)
                                                {
                                                    // The last identifier is compared case-insensitively
                                                    // when the project is case-insensitive.
                                                    if (string.Compare(
                                                        cultureInfoPrimaryExpression.Identifiers.LastItem.Name,
                                                        InvariantCulture,
                                                        !caseSensitive) == 0)
                                                    {
                                                        // We found a violation
                                                        if (SetElementFromExpression(calledMemberIdentifierExpression))
                                                        {
                                                            // Records ToLower, so CorrectDescription will
                                                            // suggest ToUpper.
                                                            _methodName = ToLowerName;
                                                            _parentMemberInfo = CodeElementInfoFactory.GetMemberInfo(calledMemberIdentifierExpression.ParentMember);
                                                            return true;
                                                        }
                                                        else
                                                        {
                                                            // Problems with element info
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

            // Reached by every path that did not report a violation.
            return false;
        }
    }
}
