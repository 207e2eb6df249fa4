using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using TalreLio.CodeItRight.Sdk;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Rules;
using TalreLio.CodeItRight.Sdk.Utils;
using TalreLio.CodeObjectModel;
using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.CodeItRight.Rules.AspNet
{
    /// <summary> Checks whether the code avoids using the DataBinder.Eval method since it uses reflection at run time.</summary>
    [Serializable, Category("TalreLio.AspNet"), ModificationDate("12/28/2009")]
    public class AvoidDataBinderEvalMethod : TalreLioAspNetRuleBase
    {
        private const string DataBinderString = "DataBinder";

        private const string TITLE = "Avoid the DataBinder.Eval method";
        private const SeverityLevel SEVERITY = SeverityLevel.Warning;
        private const RuleScopes SCOPES = RuleScopes.Solution | RuleScopes.Project | RuleScopes.ProjectFolder | RuleScopes.SourceFile | RuleScopes.SourceType;
        /// <summary>
        /// Targets attributes in page markup, which is where data-binding expressions appear.
        /// </summary>
        private const RuleTargets AVAILABLE_TARGETS = RuleTargets.Expression;

        private IExpressionInfo _expressionInfo;

        public override string[] AutoCorrectionOptions
        {
            get { return new string[] { "Modify your code manually to cast the \"Container.DataItem\" object to a specific object" }; }
        }

        public override bool SkipOnCheckAll
        {
            // Excluded from check-all runs; the rule runs only when it is selected explicitly.
            get { return true; }
        }

        public override bool CanCorrect
        {
            // Always reports that it cannot correct, whatever value was assigned; the setter only
            // updates the backing field.
            get { return false; }
            set { _canCorrect = value; }
        }

        /// <summary> Checks whether the element info passed violates the rule. </summary>
        /// <param name="element"> The element info to check. </param>
        /// <returns> <c>True</c> value if the rule is violated, <c>false</c> value otherwise. </returns>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "This method should be revised and refactored.")]
        public override bool Check(IElementInfo element)
        {
            IExpression expression = null;
            IExpressionElementInfo expressionElementInfo = element as IExpressionElementInfo;
            if (expressionElementInfo != null)
            {
                expression = expressionElementInfo.Expression;
            }
            else
            {
                IExpressionInfo expressionInfo = element as IExpressionInfo;
                if (expressionInfo != null)
                {
                    expression = CodeElementFactory.GetExpression(expressionInfo);
                }
            }

            if (expression != null)
            {
                // Markup expressions reach this rule as method invocations inside the
                // generated page constructor, so only those in files with an ASP extension are
                // considered.
                if (expression.ExpressionType == ExpressionType.Invocation)
                {
                    IMethod method = expression.ParentMember as IMethod;
                    if (method != null)
                    {
                        if (method.IsConstructor)
                        {
                            if (method.ProjectFile != null)
                            {
                                if (ReservedKeywords.IsAspExtension(Path.GetExtension(method.ProjectFile.FullName)))
                                {
                                    IExpression constExpr = GetExpression(expression);
                                    if (constExpr != null)
                                    {
                                        IdentifierCollection identifiers = constExpr.Identifiers;
                                        if (identifiers != null && identifiers.Count > 0)
                                        {
                                            // Only the last identifier in the chain is tested, so
                                            // both DataBinder.Eval and a bare Eval match, while a
                                            // call such as Eval(...).ToString() does not.
                                            IIdentifier lastMethod = identifiers.LastItem;
                                            if (lastMethod != null)
                                            {
                                                if (IsEvalMethod(lastMethod.Name))
                                                {
                                                    // Element and _expressionInfo are assigned before
                                                    // the round-trip check below, so they stay set even
                                                    // when that check returns false.
                                                    Element = CodeElementInfoFactory.GetExpressionInfo(expression);
                                                    _expressionInfo = Element as IExpressionInfo;

                                                    IExpression trial = null;
                                                    try
                                                    {
                                                        trial = CodeElementFactory.GetExpression(Element as IExpressionInfo);
                                                    }
                                                    catch (Exception)
                                                    {
                                                        // Ignore the exception.
                                                    }

                                                    // The expression is rebuilt from its element info
                                                    // and must resolve to the same instance. If it fails
                                                    // or resolves to a different one, no violation is
                                                    // reported, so a fix location that cannot be mapped
                                                    // back is never shown.
                                                    if (trial == null || trial != expression)
                                                    {
                                                        return false;
                                                    }

                                                    _canCorrect = false;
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

        private bool Correct_0(IElementInfo elementInfo)
        {
            return false;
        }

        /// <summary>Initializes a new instance of the <see cref="AvoidDataBinderEvalMethod"/> class with default values. </summary>
        public AvoidDataBinderEvalMethod()
        {
            this.Title = TITLE;
            this.Severity = SEVERITY;
            this.Targets = AvailableTargets;
            this.Scopes = SCOPES;
        }

        /// <summary>Gets a unique identifier of this rule. </summary>
        /// <value> A unique identifier of this rule. </value>
        public override string ID
        {
            get
            {
                return "AN00002";
            }
        }

        /// <summary>Gets the default targets of the rule. </summary>
        /// <value> The default targets of the rule. </value>
        public override RuleTargets AvailableTargets
        {
            get
            {
                return AVAILABLE_TARGETS;
            }
        }

        /// <summary>Gets the description of the rule. </summary>
        /// <value> The description of the rule. </value>
        public override string ViolationDescription
        {
            get
            {
                // A description is returned only after Check has found a match.
                if (_expressionInfo != null)
                {
                    return this.GetAspNetRulesViolationDescription();
                }
                return string.Empty;
            }
        }

        /// <summary>Gets a description that explains how this element should be modified. </summary>
        /// <value> The description that explains how this element should be modified. </value>
        public override string CorrectDescription
        {
            get
            {
                if (_expressionInfo != null)
                {
                    return this.GetAspNetRulesFixDescription();
                }
                return string.Empty;
            }
        }

        /// <summary> Corrects the element with the specified <paramref name="correctionOptionIndex"/>. </summary>
        /// <param name="correctionOptionIndex">The correction option index that was selected. </param>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Gurantees correction never fails.")]
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "This method should be revised and refactored.")]
        public override bool Correct(int correctionOptionIndex)
        {
            return false;
        }

        private bool IsEvalMethod(string methodName)
        {
            if (methodName != null)
            {
                // The comparison ignores case so that VB-style markup such as "eval" also matches.
                return methodName.Equals("Eval", StringComparison.OrdinalIgnoreCase);
            }
            return false;
        }

        private IExpression GetExpression(IExpression invocationExpression)
        {
            // Member access is searched first and a method reference second; the first match found
            // is used.
            IExpression expression = invocationExpression.FindByType(ExpressionType.GetVariableOrObjectMemberValue);
            if (expression == null)
            {
                expression = invocationExpression.FindByType(ExpressionType.GetMethod);
            }
            return expression;
        }
    }
}
