/*
 * Flags a method that calls GC.Collect, and can comment that call out. Check skips members whose
 * project file has an ASP or XAML extension, then passes the method body to
 * FindWriteStatementsViolation. That method walks the statements depth-first and tests each
 * expression with CheckExpression. The first hit is stored in _statementInfo and shown as the
 * displayed element. Correct with option 0 calls Correct_0, which comments out that stored
 * statement, so it depends on a preceding Check that found a violation.
 */
using System;
using System.Globalization;
using System.IO;
using TalreLio.CodeItRight.Sdk;
using TalreLio.CodeItRight.Sdk.Core.Exceptions;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Core.Utils;
using TalreLio.CodeItRight.Sdk.Utils;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.ExceptionHandling;

namespace TalreLio.CodeItRight.Rules.Usage
{
    /// <summary>
    /// Detects a violation of rule
    /// </summary>
    [Serializable]
    [CategoryAttribute("TalreLio.Usage")]
    [ModificationDateAttribute("03/29/2013")]
    public class DoNotCallGCCollectMethod : TalreLioUsageRuleBase
    {
        #region Title

        private const string TITLE = "Do not explicitly call 'System.GC.Collect()' or 'System.GC.Collect(int)'";

        #endregion Title

        #region Severity

        private const SeverityLevel SEVERITY = SeverityLevel.Warning;

        #endregion Severity

        #region Scopes

        /// <summary>
        /// Every scope except NewRule and ProjectItem is allowed, the same mask the other usage
        /// rules use.
        /// </summary>
        private const RuleScopes SCOPES = RuleScopes.All & ~RuleScopes.NewRule & ~RuleScopes.ProjectItem;

        #endregion Scopes

        #region Available targets

        private const RuleTargets AVAILABLE_TARGETS = RuleTargets.Method; 

        #endregion Available targets

        #region Fields

        /// <summary>
        /// The statement holding the first GC.Collect call found by the last successful Check,
        /// which Correct_0 comments out.
        /// </summary>
        private IStatementInfo _statementInfo;

        #endregion Fields

        #region Methods

        /// <summary>
        /// Returns true at the first violating expression, after recording and displaying its
        /// statement; callers must pass a non-null collection, since Count is read without a null
        /// test.
        /// </summary>
        private bool FindWriteStatementsViolation(StatementCollection statements, bool caseSensetive)
        {
            int statementsCount = statements.Count;

            for (int i = 0; i < statementsCount; i++)
            {
                IStatement statement = statements[i];

                // A statement without an expression list is not tested itself, but its nested
                // statements are still searched below.
                if (statement.Expressions != null)
                {
                    int expressionsCount = statement.Expressions.Count;
                    for (int j = 0; j < expressionsCount; j++)
                    {
                        IExpression expression = statement.Expressions[j];

                        bool hasViolation = CheckExpression(expression, caseSensetive);
                        if (hasViolation)
                        {
                            _statementInfo = CodeElementInfoFactory.GetStatementInfo(statement);
                            SetDisplayedElement(_statementInfo);
                            return hasViolation;
                        }
                    }
                }

                // Nested statements are searched only after all of the statement's own expressions
                // fail, so the reported statement is the outermost one in document order.
                if (statement.Statements != null && FindWriteStatementsViolation(statement.Statements, caseSensetive))
                {
                    return true;
                }
            }
            return false;
        }

        private bool CheckExpression(IExpression expression, bool caseSensetive)
        {
            // The method-call node is used only as a presence test; the lookups that follow search
            // the whole original expression, not this node.
            IExpression currentExpression = expression.ExpressionType == ExpressionType.MethodCallWithArguments
                                                ? expression : expression.FindByType(ExpressionType.MethodCallWithArguments);
            if (currentExpression != null)
            {
                // In a call such as GC.Collect(0), the VariableReference node supplies the
                // receiver "GC" and the NamespaceOrTypeName node supplies the method name
                // "Collect".
                var invokedExpression = expression.FindByType(ExpressionType.VariableReference);
                var namespaceOrTypeNameExpression = expression.FindByType(ExpressionType.NamespaceOrTypeName);
                // Both nodes must carry exactly one identifier, so a qualified receiver such as
                // System.GC with two identifiers is not matched here.
                if (invokedExpression != null && namespaceOrTypeNameExpression != null && invokedExpression.Identifiers != null && namespaceOrTypeNameExpression.Identifiers != null
                    && invokedExpression.Identifiers.Count == 1 && namespaceOrTypeNameExpression.Identifiers.Count == 1 )
                {
                    string variableRefferenceName = invokedExpression.Identifiers[0].Name;
                    string namespaceOrTypeName = namespaceOrTypeNameExpression.Identifiers[0].Name;
                    const string METHOD_NAME = "Collect";
                    const string VARIABLE_NAME = "GC";
                    const string NAMESPACE_NAME = "System";

                    // The length tests run before the compares, and ignoreCase is the inverse of
                    // caseSensetive: in VB, "gc.collect()" matches, but in C# it does not.
                    if (METHOD_NAME.Length == namespaceOrTypeName.Length && VARIABLE_NAME.Length == variableRefferenceName.Length 
                        && string.Compare(VARIABLE_NAME, variableRefferenceName, !caseSensetive) == 0 && string.Compare(METHOD_NAME, namespaceOrTypeName, !caseSensetive) == 0)
                    {
                        try
                        {
                            // Evaluation resolves what the receiver refers to, so a call is
                            // reported only when it is a type whose namespace is named "System".
                            ExpressionEvaluatorProxy.Evaluate(invokedExpression, caseSensetive);
                            if (invokedExpression.Value is IType && (invokedExpression.Value as IType).Namespace != null)
                            {
                                string namespaceName = (invokedExpression.Value as IType).Namespace.Name;
                                // This comparison always respects case, whatever the method's
                                // language, so only "System" with this exact spelling is accepted.
                                if (NAMESPACE_NAME.Length == namespaceName.Length && string.Compare(NAMESPACE_NAME, namespaceName) == 0)
                                {
                                    return true;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // When the evaluator throws, the exception is logged and the
                            // expression counts as no violation, and the search goes on.
                            UnhandledExceptionManager.LogExceptionHandler(ex);

                        }
                    }
                }
            }
            return false;
        }

        #endregion Methods

        #region Constructors

        /// <summary>
        /// Initializes a new instance
        /// </summary>
        public DoNotCallGCCollectMethod()
        {
            Title = TITLE;
            Severity = SEVERITY;
            Targets = AvailableTargets;
            Scopes = SCOPES;
        }
        #endregion Constructors 

        #region TalreLioRuleBase Members

        /// <summary>
        /// Gets the unique id.
        /// </summary>
        public override string ID
        {
            // Identifier under which this rule is reported.
            get { return "US00022"; }
        }

        /// <summary>
        /// Gets the available targets.
        /// </summary>
        /// <value></value>
        public override RuleTargets AvailableTargets
        {
            get { return AVAILABLE_TARGETS; }
        }
        #endregion TalreLioRuleBase Members

        #region IRule Members

        /// <summary>
        /// Gets the violation description.
        /// </summary>
        /// <value></value>
        public override string ViolationDescription
        {
            get
            {
                if (Element != null)
                {
                    IMethodInfo methodInfo = Element as IMethodInfo;
                    if (methodInfo != null)
                    {
                        // The message carries only the method's display name, not the offending
                        // statement.
                        return GetUsageRulesViolationDescription(methodInfo.DisplayName);
                    }
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Gets the correct description.
        /// </summary>
        /// <value></value>
        public override string CorrectDescription
        {
            get
            {
                if (Element != null)
                {
                    IMethodInfo methodInfo = Element as IMethodInfo;
                    if (methodInfo != null)
                    {
                        return GetUsageRulesFixDescription();
                    }
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Gets the Auto correction options.
        /// </summary>
        /// <value></value>
        public override string[] AutoCorrectionOptions
        {
            get
            {
                if (Element != null)
                {
                    IMethodInfo methodInfo = Element as IMethodInfo;
                    if (methodInfo != null)
                    {
                        // Option index 0; Correct acts on no other index.
                        return new string[] { string.Format(CultureInfo.InvariantCulture, "Comment out \"System.GC.Collect\" method call") };
                    }
                }
                return new string[0];
            }
        }

        /// <summary>
        /// Checks the specified element for violation.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <returns>
        ///     <c>true</c> if the element has violations; otherwise, <c>false</c>.
        /// </returns>
        public override bool Check(IElementInfo element)
        {
            var memberInfo = element as IMethodInfo;
            if (memberInfo != null)
            {
                IProjectFileInfo file = memberInfo.ProjectFile;
                if (file != null)
                {
                    // Methods in ASP or XAML project files are never reported, judged only by the
                    // file extension.
                    if (ReservedKeywords.IsAspExtension(Path.GetExtension(file.FullName)))
                    {
                        return false;
                    }
                    if (ReservedKeywords.IsXamlExtension(Path.GetExtension(file.FullName)))
                    {
                        return false;
                    }
                }

                IMethod method = CodeElementFactory.GetMethod(memberInfo);

                // Missing method models, bodies or statement lists produce no violation and no
                // exception.
                if (method != null && method.Block != null && method.Block.Statements != null)
                {
                    return FindWriteStatementsViolation(method.Block.Statements, memberInfo.CaseSensitive);
                }
            }

            return false;
        }

        /// <summary>
        /// Corrects the specified element violation.
        /// </summary>
        /// <param name="correctionOptionIndex">Index of the correction option.</param>
        /// <returns>
        ///     <c>true</c> if element has been corrected; otherwise, <c>false</c>.
        /// </returns>
        public override bool Correct(int correctionOptionIndex)
        {
            // The base correction always runs first; any index other than 0 then returns false
            // without calling Correct_0.
            base.Correct(correctionOptionIndex);
            return correctionOptionIndex == 0 && Correct_0(Element);
        }

        private bool Correct_0(IElementInfo elementInfo)
        {
            // A null element is treated as an internal error and raises CirCorrectException, not a
            // false result.
            if (elementInfo == null)
                throw new CirCorrectException("Internal error - The element not specified.");

            // Comment out "System.GC.Collect" method call
            var memberInfo = elementInfo as IMethodInfo;
            // Without a stored statement from a successful Check, nothing is changed and false is
            // returned; after commenting out, the display moves back to the method.
            if (memberInfo != null && _statementInfo != null)
            {
                _statementInfo.Comment();
                SetDisplayedElement(memberInfo);
                return true;
            }

            return false;
        }
        #endregion
    }
}
