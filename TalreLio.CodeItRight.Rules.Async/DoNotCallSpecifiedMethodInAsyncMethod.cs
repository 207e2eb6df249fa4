/*
 * Flags async methods whose body contains any call to a configured method on one of the configured
 * types, awaited or not, and offers to comment out the statement containing it. After the
 * Constants.Version test in Check, MethodBodyContainsCallToAvoid parses the method and asks
 * RuleUtilities.SearchForMethodCall for the call. It then finds the enclosing statement, resolves
 * the calling type name and stores all of these in instance fields. The description properties,
 * AutoCorrectionOptions and Correct_0 read those fields, so they depend on a prior successful
 * Check. Unlike DoNotCallSpecifiedAwaitMethodInAsyncMethod there is no await test, and a match
 * also sets _canCorrect.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using TalreLio.CodeItRight.Sdk;
using TalreLio.CodeItRight.Sdk.Core.Exceptions;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Core.Utils;
using TalreLio.CodeItRight.Sdk.Utils;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core;
using Constants = TalreLio.Core.Constants;
using TalreLio.Core.ExceptionHandling;
using TalreLio.CodeItRight.Sdk.Core;
namespace TalreLio.CodeItRight.Rules.Async
{
    /// <summary>
    /// Rule AS00012 has error severity and applies to method elements only.
    /// </summary>
    [Serializable]
    [TalreLio.CodeItRight.Sdk.Core.Rules.Category("TalreLio.Async")]
    [ModificationDate("03/18/2013")]
    public class DoNotCallSpecifiedMethodInAsyncMethod : TalreLioAsyncRuleBase
    {
        private const string TITLE = @"Do not call specified user method in async method";
        private const SeverityLevel SEVERITY = SeverityLevel.Error;
        private const RuleScopes SCOPES = RuleScopes.AllClasses | RuleScopes.AllDelegates | RuleScopes.AllEnums | RuleScopes.AllInterfaces | RuleScopes.AllMethods | RuleScopes.AllStructs | RuleScopes.AssemblyApplicationFramework | RuleScopes.AssemblyClass | RuleScopes.AssemblyPrivate | RuleScopes.AssemblyPublic | RuleScopes.AssemblyWindowsForms | RuleScopes.AssemblyWindowsPresentationFramework | RuleScopes.ClassInternal | RuleScopes.ClassPrivate | RuleScopes.ClassProtected | RuleScopes.ClassProtectedInternal | RuleScopes.ClassPublic;
        private const RuleTargets AVAILABLE_TARGETS = RuleTargets.Method;
        /// <summary>
        /// These are written only by MethodBodyContainsCallToAvoid on a match and are null before
        /// the first one; the user-facing members test _methodInfo to tell whether a finding
        /// exists.
        /// </summary>
        private IMethodInfo _methodInfo;
        private string _methodFullTypeName;
        private IStatementInfo _statementInfo;
        private string _fullTypeNames;
        private string _methodName;
        [ConfigurableProperty]
        [Description(@"Comma separated types full name for which the rule is applied.")]
        public string FullTypeNames
        {
            get
            {
                return _fullTypeNames;
            }
            set
            {
                // A null value makes Trim throw. Outer whitespace is trimmed and all inner spaces
                // are removed, so "A.B , C.D" is stored as "A.B,C.D".
                _fullTypeNames = value;
                _fullTypeNames = _fullTypeNames.Trim();
                while (_fullTypeNames.Contains(" "))
                {
                    _fullTypeNames = _fullTypeNames.Replace(" ", @"");
                }
            }
        }

        [Description(@"Name of the method call to avoid")]
        [ConfigurableProperty]
        public string MethodName
        {
            get
            {
                return _methodName;
            }

            set
            {
                // Only leading and trailing whitespace is removed, and the name is matched with
                // the analysed method's case sensitivity.
                _methodName = value;
                _methodName = _methodName.Trim();
            }
        }

        public override string[] AutoCorrectionOptions
        {
            get
            {
                // Empty until a match is recorded; after that there is a single entry, whose index
                // 0 is the one Correct handles.
                if (Element != null && _methodInfo != null)
                {
                    return new[]
                               {
                                   // ReSharper disable once AssignNullToNotNullAttribute
                                   String.Format(
                                       CultureInfo.InvariantCulture,
                                       @"Comment out ""{0}.{1}"" method call",
                                       _methodFullTypeName, _methodName)
                               };
                }
                return new string[0];
            }
        }

        public override bool Check(IElementInfo element)
        {
            // Any Constants.Version outside the four listed strings turns the rule off entirely.
            if (!(Constants.Version == @"11.0" || Constants.Version == @"12.0" || Constants.Version == @"14.0" || Constants.Version == @"15.0"))
            {
                return false;
            }
            var methodInfo = element as IMethodInfo;
            if (methodInfo != null && methodInfo.IsAsync && MethodBodyContainsCallToAvoid(methodInfo))
            {
                // Marks the finding as correctable before reporting it.
                _canCorrect = true;
                return true;
            }
            return false;
        }

        private bool Correct_0(IElementInfo elementInfo)
        {
            // Needs the statement stored by Check. It comments that statement out and returns
            // display focus to the method, or returns false when there is no statement or the
            // element is not a method.
            var methodInfo = elementInfo as IMethodInfo;
            if (methodInfo != null && _statementInfo != null)
            {
                _statementInfo.Comment();
                SetDisplayedElement(methodInfo);

                return true;
            }
            return false;
        }

        public DoNotCallSpecifiedMethodInAsyncMethod()
        {
            Title = TITLE;
            Severity = SEVERITY;
            Targets = AvailableTargets;
            Scopes = SCOPES;
        }

        public override string ID
        {
            get { return @"AS00012"; }
        }

        public override RuleTargets AvailableTargets
        {
            get { return AVAILABLE_TARGETS; }
        }
        
        public override string ViolationDescription
        {
            get
            {
                if (Element != null && _methodInfo != null)
                {
                    return GetAsyncRulesViolationDescription(_methodInfo.DisplayName, _methodFullTypeName, _methodName);
                }
                return String.Empty;

            }
        }

        public override string CorrectDescription
        {
            get
            {
                if (Element != null && _methodInfo != null)
                {
                    return GetAsyncRulesFixDescription(_methodFullTypeName, _methodName);
                }
                return String.Empty;
            }
        }

        public override bool Correct(int correctionOptionIndex)
        {
            // Base handling runs for any index, but only index 0 performs an edit.
            base.Correct(correctionOptionIndex);
            switch (correctionOptionIndex)
            {
                case 0: return Correct_0(Element);
                default: return false;
            }
        }

        private bool MethodBodyContainsCallToAvoid(IMethodInfo methodInfo)
        {
            var isCaseSensetive = methodInfo.CaseSensitive;
            // The method must parse into a routine with a Block before the search runs; otherwise
            // there is no match.
            var routine = CodeElementFactory.GetMethod(methodInfo);
            if (_fullTypeNames != null)
            {
                // Separator order does not matter, so "A;B,C" splits into three names; a null
                // configuration skips the search.
                var types = _fullTypeNames.Split(new[] { ';', ',' });
                if (types != null && routine != null && routine.Block != null)
                {
                    var invocationExpression = RuleUtilities.SearchForMethodCall(routine, types, _methodName, methodInfo.CaseSensitive);
                    // Any found call counts, whether or not it is awaited.
                    if (invocationExpression != null)
                    {
                        // If no enclosing statement is found, _statementInfo is null and Correct_0
                        // later returns false, although the method is still reported.
                        _statementInfo = FindStatement(invocationExpression);
                        SetDisplayedElement(_statementInfo);
                        _methodInfo = methodInfo;
                        _methodFullTypeName = DetermineCallingType(invocationExpression, methodInfo.CaseSensitive);
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Uses the same climb as the await variant: it stops when the parent is an IStatement and
        /// wraps it, returning null if the chain breaks before reaching one.
        /// </summary>
        private IStatementInfo FindStatement(IExpression expression)
        {
            var innerExpression = expression;
            while (innerExpression != null && innerExpression.Parent != null)
            {
                if (innerExpression.Parent is IStatement)
                {
                    break;
                }
                innerExpression = innerExpression.Parent as IExpression;
            }
            var iStatement = innerExpression != null ? innerExpression.Parent as IStatement : null;
            if (iStatement != null)
                return CodeElementInfoFactory.GetStatementInfo(iStatement);

            return null;
        }

        /// <summary>
        /// Prefers the fully qualified name of a TypeReference found inside the call and evaluated
        /// through ExpressionEvaluatorProxy; evaluation errors are logged, not rethrown.
        /// </summary>
        private string DetermineCallingType(IExpression invocationExpression, bool isCaseSensetive)
        {
            var expression = invocationExpression.FindByType(ExpressionType.TypeReference);
            if (expression != null)
            {
                try
                {
                    ExpressionEvaluatorProxy.Evaluate(expression, isCaseSensetive);

                    var expressionEvaltedIType = expression.Value as IType;
                    if (expressionEvaltedIType != null)
                        return expressionEvaltedIType.FullyQualifiedName;
                }
                catch (Exception exc)
                {
                    UnhandledExceptionManager.LogExceptionHandler(exc);
                }
            }
            // Without a resolvable type, the whole configured list, such as "A.B,C.D", is used as
            // the type name in messages.
            return _fullTypeNames;
        }
    }
}
