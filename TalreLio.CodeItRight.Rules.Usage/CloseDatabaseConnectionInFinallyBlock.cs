/*
 * Flags a method that calls a close-style method on a connection-like variable outside any finally
 * block. Check builds two regular expressions from FullTypeNameRegExp and MethodNameRegExp,
 * matching case-insensitively when the method's language is case-insensitive. It then passes them
 * to FindClosedNotInFinally, which searches the method's statement tree depth-first and stops at
 * the first match. On a hit, Check stores the method, the variable name and an anchor statement in
 * fields, so ViolationDescription and AutoCorrectionOptions return text only after a successful
 * Check. Automatic correction is disabled: CanCorrect always reads false and Correct always
 * returns false.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using TalreLio.CodeItRight.Sdk;
using TalreLio.CodeItRight.Sdk.Core.Exceptions;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Core.Utils;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.ExceptionHandling;

namespace TalreLio.CodeItRight.Rules.Usage
{
    /// <summary>
    ///     Detects database connections that are closed outside of a 'finally' block.
    /// </summary>
    [Serializable]
    [CategoryAttribute("TalreLio.Usage")]
    [ModificationDateAttribute("03/25/2013")]
    public class CloseDatabaseConnectionInFinallyBlock : TalreLioUsageRuleBase
    {
        #region Title

        private const string TITLE = "Close database connections in 'finally' block";

        #endregion Title

        #region Severity

        private const SeverityLevel SEVERITY = SeverityLevel.Warning;

        #endregion Severity

        #region Scopes

        /// <summary>
        /// Every scope is allowed except NewRule and ProjectItem, which are cleared bit by bit from
        /// the All mask.
        /// </summary>
        private const RuleScopes SCOPES = RuleScopes.All & ~RuleScopes.NewRule & ~RuleScopes.ProjectItem;

        #endregion Scopes

        #region Available targets

        private const RuleTargets AVAILABLE_TARGETS = RuleTargets.Method; 

        #endregion Available targets

        #region Fiels

        /// <summary>
        /// Set only when Check finds a violation, and ViolationDescription and
        /// AutoCorrectionOptions return empty results while it is null.
        /// </summary>
        private IMethodInfo _methodInfo;
        /// <summary>
        /// Statement info for the last sibling of the offending statement, or for the statement
        /// itself when it has no parent; GetCodeToInsert checks whether it is a Try.
        /// </summary>
        private IStatementInfo _statementToInsertAfter;
        /// <summary>
        /// Filled through the out parameter of FindClosedNotInFinally on every Check, so it becomes
        /// empty when no violation is found.
        /// </summary>
        private string _problemVariableName;
        /// <summary>
        /// A null or empty backing field means the getter supplies its default pattern.
        /// </summary>
        private string _fullTypeNameRegExp;
        private string _methodNameRegExp;
       
        #endregion Fiels

        #region Properties

        [ConfigurableProperty]
        [System.ComponentModel.Description(
            "Type full name for which the rule checks for closing method in finally block"
            )]
        public string FullTypeNameRegExp
        {
            get
            {
                // The default anchors both ends: System.Data.SqlClient.SqlConnection matches,
                // while System.Data.SqlClient.SqlCommand and MyApp.System.Data.XConnection do not.
                if (string.IsNullOrEmpty(_fullTypeNameRegExp))
                    return @"^(System\.Data\.)(.*)(Connection)$";

                return _fullTypeNameRegExp;
            }
            set
            {
                _fullTypeNameRegExp = value;

                // Trimming turns a whitespace-only value into an empty string, so the getter then
                // falls back to the default pattern.
                _fullTypeNameRegExp = _fullTypeNameRegExp.Trim();
            }
        }

        [ConfigurableProperty]
        [System.ComponentModel.Description(
            "Method name used for closing the resource"
            )]
        public string MethodNameRegExp
        {
            get
            {
                // Unlike the type pattern, the default is written back into the field, and because
                // "Close" is not anchored it also matches names that only contain it, such as
                // "CloseAsync".
                if (string.IsNullOrEmpty(_methodNameRegExp))
                    _methodNameRegExp = "Close";

                return _methodNameRegExp;
            }
            set
            {
                _methodNameRegExp = value;

                _methodNameRegExp = _methodNameRegExp.Trim();
            }
        }

        #endregion Properties

        #region Methods

        private string GetCodeToInsert(ProjectInfoLanguage language)
        {
            // Builds the bare call on the offending variable, for example "conn.Close()", and adds
            // a semicolon only for C#.
            string codeToInsert = _problemVariableName + ".Close()";

            if (language == SdkConstants.CSHARP)
                codeToInsert += ";";

            // When the anchor is a Try statement, the call is wrapped in a new finally clause,
            // with braces in C# or Finally/End Finally in VB; for any other language the bare call
            // is returned unchanged.
            if (_statementToInsertAfter != null && _statementToInsertAfter.StatementType == StatementType.Try)
            {
                switch (language)
                {
                    case SdkConstants.CSHARP:
                        {
                            codeToInsert = Environment.NewLine
                                         + "finally" + Environment.NewLine
                                         + "{" + Environment.NewLine
                                         + codeToInsert + Environment.NewLine
                                         + "}" + Environment.NewLine;
                            break;
                        }
                    case SdkConstants.VB:
                        {
                            codeToInsert = Environment.NewLine
                                         + "Finally" + Environment.NewLine
                                         + codeToInsert + Environment.NewLine
                                         + "End Finally" + Environment.NewLine;
                            break;
                        }
                }
            }

            return codeToInsert;
        }

        /// <summary>
        /// Searches statements depth-first and returns the first offending statement, or null;
        /// variableName is reset to empty on entry and holds the variable's single identifier only
        /// when a statement is returned.
        /// </summary>
        private IStatement FindClosedNotInFinally(StatementCollection statements, Regex classNameRegExp, Regex methodNameRegExp, out string variableName, bool caseSensitive)
        {
            variableName = string.Empty;

            if (statements != null)
            {
                int statementsCount = statements.Count;

                for (int i = 0; i < statementsCount; i++)
                {
                    IStatement statement = statements[i];

                    //Expression availability check
                    int expressionsCount = statement.Expressions.Count;
                    for (int j = 0; j < expressionsCount; j++)
                    {
                        IExpression statementExpression = statement.Expressions[j];
                        // Only a method call with arguments inside the expression is inspected;
                        // expressions without one are skipped.
                        var invokedExpression = statementExpression.FindByType(ExpressionType.MethodCallWithArguments);

                        if (invokedExpression != null)
                        {
                            var namespaceOrTypeNameExpression = invokedExpression.FindByType(ExpressionType.NamespaceOrTypeName);
                            var variableReferenceExpression = invokedExpression.FindByType(ExpressionType.VariableReference);

                            // The method name comes from the NamespaceOrTypeName node and the
                            // receiver from the VariableReference node, and receivers made of more
                            // than one identifier are skipped.
                            if (namespaceOrTypeNameExpression != null && variableReferenceExpression != null && variableReferenceExpression.Identifiers != null && variableReferenceExpression.Identifiers.Count == 1)
                            {
                                string executedMethodName = namespaceOrTypeNameExpression.Identifiers[0].Name;

                                // The name match and the finally test both run before the type is
                                // evaluated, so the evaluator is reached only for calls that could
                                // be violations.
                                if (methodNameRegExp.IsMatch(executedMethodName) && !IsInFinally(statement))
                                {
                                    try
                                    {
                                        // Evaluation resolves the receiver's type into Value; if
                                        // it throws, the exception is logged and the search goes
                                        // on with the next expression.
                                        ExpressionEvaluatorProxy.Evaluate(variableReferenceExpression, caseSensitive);

                                        var type = variableReferenceExpression.Value as IType;
                                        // The type pattern is tested against the fully qualified
                                        // name, so with the default pattern a Close call on a
                                        // System.IO.StreamReader variable is not reported.
                                        if (type != null && classNameRegExp.IsMatch(type.FullyQualifiedName))
                                        {
                                            variableName = variableReferenceExpression.Identifiers[0].Name;
                                            return statement;
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        UnhandledExceptionManager.LogExceptionHandler(ex);
                                    }
                                }
                            }
                        }
                    }

                    // Nested statements are searched after the statement's own expressions, so an
                    // outer offending statement is reported before any nested one.
                    IStatement statementFound = FindClosedNotInFinally(statement.Statements, classNameRegExp, methodNameRegExp, out variableName, caseSensitive);

                    if (statementFound != null)
                    {
                        return statementFound;
                    }
                }
            }
            return null;
        }

        private bool IsInFinally(IStatement statement)
        {
            // The walk starts at the statement itself and climbs every ancestor, so a Close call
            // inside an if that sits inside a finally still counts as being in finally.
            for (IStatement currentParent = statement; currentParent != null; currentParent = currentParent.Parent)
            {
                if (currentParent.StatementType == StatementType.Finally)
                {
                    return true;
                }
            }
            return false;
        }

        #endregion Methods

        #region Constructors

        /// <summary>
        /// Initializes a new instance
        /// </summary>
        public CloseDatabaseConnectionInFinallyBlock()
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
            get { return "US00024"; }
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
                if (Element != null && _methodInfo != null)
                {
                    // The message names both the method and the variable whose close call was
                    // found.
                    return GetUsageRulesViolationDescription(_methodInfo.DisplayName, _problemVariableName);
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
                    return GetUsageRulesFixDescription();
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
                if (Element != null && _methodInfo != null)
                {
                    // A single manual instruction is offered, because the rule never edits code
                    // itself.
                    return new string[] { string.Format(CultureInfo.InvariantCulture, "Move method call that closes a database connection to 'finally' block  manually") };
                }
                return new string[0];
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance should skip on check all.
        /// </summary>
        /// <value><c>true</c> if this instance should skip on check all; otherwise, <c>false</c>.</value>
        public override bool SkipOnCheckAll
        {
            // Returning true keeps this rule out of check-all runs.
            get { return true; }
        }

        /// <summary>
        /// Gets a value indicating whether this <see cref="TalreLio.CodeItRight.Sdk.Core.Rules.IRule"/> can correct violation.
        /// </summary>
        /// <value><c>true</c> if this instance can correct violation; otherwise, <c>false</c>.</value>
        public override bool CanCorrect
        {
            get 
            {
                // Always false whatever was assigned; the setter only stores _canCorrect.
                return false;
            }
            set
            {
                _canCorrect = value;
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
                // The method's own case sensitivity decides whether both patterns ignore case, so
                // a VB method matches "close" against the default "Close".
                var typeNameRegExp = new Regex(FullTypeNameRegExp, memberInfo.CaseSensitive ? RegexOptions.None : RegexOptions.IgnoreCase);
                var methodNameRegExp = new Regex(MethodNameRegExp, memberInfo.CaseSensitive ? RegexOptions.None : RegexOptions.IgnoreCase);

                IMethod method = CodeElementFactory.GetMethod(memberInfo);

                // Only routines with a body are searched; other members yield no violation.
                if (method is IRoutine && method.Block != null)
                {
                    // The out argument writes straight into _problemVariableName, replacing the
                    // value from any earlier Check.
                    IStatement statement = FindClosedNotInFinally(method.Block.Statements, typeNameRegExp, methodNameRegExp, out _problemVariableName, memberInfo.CaseSensitive);
                    if (statement != null)
                    {
                        _methodInfo = memberInfo;
                        // The anchor is the last child of the parent: for a Close that is the
                        // first of three statements inside a Try, it is the third statement.
                        _statementToInsertAfter = CodeElementInfoFactory.GetStatementInfo(statement.Parent == null ? statement : statement.Parent.Statements[statement.Parent.Statements.Count - 1]);
                        _canCorrect = false;

                        // The offending statement, not the method, becomes the element shown to
                        // the user.
                        SetDisplayedElement(CodeElementInfoFactory.GetStatementInfo(statement));
                        return true;
                    }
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
            // Correction is never performed.
            return false;
        }

        #endregion
    }
}
