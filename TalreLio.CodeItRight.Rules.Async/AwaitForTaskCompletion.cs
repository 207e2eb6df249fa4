/*
 * Reports an async method whose body calls something that returns Task or generic Task without
 * awaiting it, as rule AS00007 with no automatic correction. Check walks the method's top-level
 * statements through CheckStatement, which recurses depth-first into nested statements. For each
 * statement's expressions, it asks CheckEachExpressionForTaskWithoutWait whether a Task-returning
 * invocation is neither awaited nor used with one of the wait or when methods. The first hit makes
 * that statement the displayed element and stores the method in _methodInfo. The option and
 * description properties use _methodInfo to decide whether to return any text.
 */
using System;

using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.ExceptionHandling;
using TalreLio.CodeItRight.Sdk;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Utils;
using TalreLio.CodeItRight.Sdk.Core.Exceptions;
using System.Diagnostics.CodeAnalysis;

namespace TalreLio.CodeItRight.Rules.Async
{
    [Serializable]
    [CategoryAttribute("TalreLio.Async")]
    [ModificationDateAttribute("02/13/2013")]
    public class AwaitForTaskCompletion : TalreLioAsyncRuleBase
    {
        #region Fields

        /// <summary>
        /// Check assigns this only when it finds a violation; while it is null, the option and
        /// description getters return empty results.
        /// </summary>
        private IMethodInfo _methodInfo;

        private const string TITLE = "Await for completion of an API which returns a Task";
        private const SeverityLevel SEVERITY = SeverityLevel.Information;
        private const RuleScopes SCOPES = RuleScopes.WholeSolution | RuleScopes.WholeProject | RuleScopes.Class | RuleScopes.Structure | RuleScopes.Method;
        private const RuleTargets AVAILABLE_TARGETS = RuleTargets.Method;

        #endregion

        #region TalreLioAsyncRuleBase Members

        /// <summary>
        /// Returns the single manual-fix hint once a violation has been recorded in _methodInfo,
        /// and an empty array otherwise.
        /// </summary>
        public override string[] AutoCorrectionOptions
        {
            get
            {
                if (_methodInfo != null)
                    return new string[] { "Specify \"await\" for the method call that returns Task manually" };
                else
                    return new string[0];
            }
        }

        public override bool SkipOnCheckAll
        {
            get { return true; }
        }

        /// <summary>
        /// Reports false regardless of the stored value; the setter only writes _canCorrect.
        /// </summary>
        public override bool CanCorrect
        {
            get
            {
                 return false;
            }
            set
            {
                _canCorrect = value;
            }
        }
        
        public override bool Check(IElementInfo element)
        {
            // Uses the same version gate as the other async rules: any Constants.Version other
            // than the four listed strings disables the check.
            if (TalreLio.Core.Constants.Version != "11.0" && TalreLio.Core.Constants.Version != "12.0" && TalreLio.Core.Constants.Version != "14.0" && TalreLio.Core.Constants.Version != "15.0")
            {
                return false;
            }
            if (!(element is IMethodInfo))
            {
                return false;
            }

            IMethodInfo methodInfo = element as IMethodInfo;
            if (methodInfo != null)
            {
                // Only async methods are inspected; a non-async method returns false without its
                // body being parsed.
                if (methodInfo.IsAsync)
                {
                    // The method's code element supplies the statement block; when there is no
                    // element or no block, nothing is reported.
                    var codeElement = CodeElementFactory.GetMethod(methodInfo);
                    if (codeElement != null && codeElement.Block!= null)
                    {
                        // The method's case sensitivity is passed down to the helpers, where it
                        // drives the expression evaluation and the wait-method name comparison.
                        bool isCaseSensetive = methodInfo.CaseSensitive;
                        var statements = codeElement.Block.Statements;
                        if (statements != null)
                        {
                            // Stops at the first top-level statement whose subtree contains an
                            // unawaited Task call, so later statements are not examined.
                            for (int i = 0, iCount = statements.Count; i < iCount; i++)
                            {
                                var statement = statements[i];
                                if (CheckStatement(statement, isCaseSensetive))
                                {
                                    _methodInfo = methodInfo;
                                    _canCorrect = false;
                                    return true;
                                }
                            }
                        }
                    }
                }
            }

            return false;
        }
        #endregion
        
        #region Constructors

        public AwaitForTaskCompletion(): base()
        {
            Title = TITLE;
            Severity = SEVERITY;
            Targets = AvailableTargets;
            Scopes = SCOPES;
        }

        #endregion

        #region TalreLioAsyncRuleBase Members

        public override string ID
        {
            get { return "AS00007"; }
        }

        public override RuleTargets AvailableTargets
        {
            get { return AVAILABLE_TARGETS; }
        }

        public override string ViolationDescription
        {
            get
            {
                if (_methodInfo != null)
                    return GetAsyncRulesViolationDescription();
                else
                    return string.Empty;
            }
        }

        public override string CorrectDescription
        {
            get
            {
                if (_methodInfo != null)
                 return GetAsyncRulesFixDescription();
                else
                    return string.Empty;
            }
        }

        public override bool Correct(int correctionOptionIndex)
        {
            return false;
        }

        #endregion

        #region Private helper functions
        /// <summary>
        /// Searches depth-first, testing a statement's own expressions before its nested
        /// statements. A While statement returns false immediately, so nothing inside a while
        /// statement, including its body, is ever reported.
        /// </summary>
        private  bool CheckStatement(IStatement statement, bool caseSensitive)
        {
            if (statement.StatementType != StatementType.While)
            {
                // On a match, the statement itself, not the method, becomes the displayed element
                // through SetDisplayedElement.
                if (statement.Expressions != null && 
                    statement.Expressions.Count > 0 && 
                    CheckEachExpressionForTaskWithoutWait(caseSensitive, statement.Expressions))
                {
                    SetDisplayedElement(TalreLio.CodeItRight.Sdk.CodeElementInfoFactory.GetStatementInfo(statement));
                    return true;
                }
                

                // A null Statements collection marks a leaf, so the recursion stops there.
                if (statement.Statements != null)
                {
                    for (int i = 0, iCount = statement.Statements.Count; i < iCount; i++)
                    {
                        var substatement = statement.Statements[i];
                        if (CheckStatement(substatement, caseSensitive))
                        {
                            return true;
                        }

                    }
                }
            }

            return false;
        }

        /// <summary>
        /// An expression counts as a violation when it contains an invocation returning Task or
        /// generic Task and has neither an await nor a listed wait or when method. For example, an
        /// expression containing await around a Task call is skipped, and so is a Task call whose
        /// first member-access name is WhenAll.
        /// </summary>
        private bool CheckEachExpressionForTaskWithoutWait(bool isCaseSensetive, ExpressionCollection expressions)
        {
            for (int j = 0, jCount = expressions.Count; j < jCount; j++)
            {
                var expression = expressions[j];
                // Only the invocation that FindByType returns for this expression is tested for a
                // Task return type.
                var invocation = expression.FindByType(ExpressionType.Invocation);
                if (invocation != null && IsTaskResultInvocationExpression(isCaseSensetive, invocation))
                {
                    if (!IsTaskAwaited(isCaseSensetive, expression) &&
                        !IsWhenMethodUsed(isCaseSensetive, expression))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes"),]
        private bool IsTaskResultInvocationExpression(bool isCaseSensetive, IExpression invocation)
        {
            if (invocation == null)
            {
                return false;
            }
             string expr = invocation.ToString();
            var operand = invocation.FindByType(ExpressionType.MemberAccess);
            if (operand != null)
            {
                string operandstr = operand.ToString();
            }
            // Evaluation errors are logged and swallowed, so a failed evaluation falls through to
            // the ReturnType test below instead of aborting the whole check.
            try
            {
                ExpressionEvaluatorProxy.Evaluate(invocation, isCaseSensetive);
            }
            catch (Exception e)
            {
                UnhandledExceptionManager.LogExceptionHandler(e);
            }
            // Without a resolved return type, the invocation is treated as not returning a Task.
            var returnType = invocation.ReturnType;
            if (returnType == null)
            {
                return false;
            }

            if (returnType.FullyQualifiedName != null)
            {
                // The fully qualified name is compared with TaskTypeName and GenericTypeTaskName
                // ignoring case, whatever isCaseSensetive says.
                if (returnType.FullyQualifiedName.Equals(TaskTypeName, StringComparison.OrdinalIgnoreCase) ||
                  returnType.FullyQualifiedName.Equals(GenericTypeTaskName, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }

            return false;
        }

        private bool IsTaskAwaited(
           bool isCaseSensetive,
           IExpression expression)
        {
            // Tests the expression itself first, then any nested Await that FindByType finds;
            // either one counts as awaited.
            var awaiter = expression.ExpressionType == ExpressionType.Await 
                            ? expression 
                            : expression.FindByType(ExpressionType.Await);
            return awaiter != null;
           
        }

        /// <summary>
        /// Member names that count as explicitly waiting on or combining tasks; the entries ending
        /// in `1 are the generic-arity forms of the same names.
        /// </summary>
        private static readonly string[] _waitMethods = new string[]
                         {
                             "CotinueWhenAll",
                             "ContinueWhenAny",
                             "WhenAll",
                             "WhenAny",
                             "WaitAny",
                             "WaitAll",
                             "WhenAll`1",
                             "WhenAny`1",
                             "WaitAny`1",
                             "WaitAll`1"
                         };

        /// <summary>
        /// Compares only the first identifier of the first member access found in the expression.
        /// For a case-sensitive method the comparison is Ordinal, so whenall does not match
        /// WhenAll; otherwise OrdinalIgnoreCase lets it match.
        /// </summary>
        private bool IsWhenMethodUsed(
            bool isCaseSensetive,
            IExpression expression)
        {
            var memberCall = expression.FindByType(ExpressionType.MemberAccess);
            if (memberCall != null &&
                memberCall.Identifiers != null &&
                memberCall.Identifiers.Count > 0)
            {
                var comparison = isCaseSensetive
                                 ? StringComparison.Ordinal
                                 : StringComparison.OrdinalIgnoreCase;

                if (memberCall.Identifiers != null &&
                    memberCall.Identifiers.Count > 0)
                {
                    string name = memberCall.Identifiers[0].Name;
                    for (int i = 0; i < _waitMethods.Length; i++)
                    {
                        if (name.Equals(_waitMethods[i], comparison))
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }               
        #endregion
    }
}
