/*
 * Flags async methods whose body contains an awaited call to a configured method on one of the
 * configured types, and offers to comment out the statement that holds that call. Check first
 * tests Constants.Version. MethodBodyContainsCallToAvoid then parses the method, searches for the
 * call through RuleUtilities, and climbs the parent chain to confirm an await and to find the
 * enclosing statement. It also resolves the calling type name and stores the method, statement and
 * type name in instance fields. ViolationDescription, CorrectDescription, AutoCorrectionOptions
 * and Correct_0 read those fields later, so a successful Check must come before them.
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
    /// Rule AS00011 is reported as an error on method elements only, and it differs from
    /// DoNotCallSpecifiedMethodInAsyncMethod by requiring an await above the found call.
    /// </summary>
    [Serializable]
    [ModificationDate("03/19/2013")]
    [TalreLio.CodeItRight.Sdk.Core.Rules.Category("TalreLio.Async")]
    public class DoNotCallSpecifiedAwaitMethodInAsyncMethod : TalreLioAsyncRuleBase
    {
        private const string TITLE = @"Do not call specified await method in async method";
        private const SeverityLevel SEVERITY = SeverityLevel.Error;
        /// <summary>
        /// The scope flags are OR-ed into one mask, which the constructor assigns to Scopes.
        /// </summary>
        private const RuleScopes SCOPES = RuleScopes.AllClasses | RuleScopes.AllDelegates | RuleScopes.AllEnums | RuleScopes.AllInterfaces | RuleScopes.AllMethods | RuleScopes.AllStructs | RuleScopes.AssemblyApplicationFramework | RuleScopes.AssemblyClass | RuleScopes.AssemblyPrivate | RuleScopes.AssemblyPublic | RuleScopes.AssemblyWindowsForms | RuleScopes.AssemblyWindowsPresentationFramework | RuleScopes.ClassInternal | RuleScopes.ClassPrivate | RuleScopes.ClassProtected | RuleScopes.ClassProtectedInternal | RuleScopes.ClassPublic;
        private const RuleTargets AVAILABLE_TARGETS = RuleTargets.Method;
        /// <summary>
        /// MethodBodyContainsCallToAvoid fills these in only when a match is found, and they stay
        /// null until the first match; the description properties, AutoCorrectionOptions and
        /// Correct_0 read them afterwards.
        /// </summary>
        private IMethodInfo _methodInfo;
        private string _methodFullTypeName;
        private IStatementInfo _statementInfo;
        /// <summary>
        /// _fullTypeNames and _methodName come from the configurable properties; while
        /// _fullTypeNames is null, MethodBodyContainsCallToAvoid reports no match.
        /// </summary>
        private string _fullTypeNames;
        private string _methodName;
        [ConfigurableProperty]
        [Description(@"Comma separated type full names for which the rule is applied.")]
        public string FullTypeNames
        {
            get
            {
                return _fullTypeNames;
            }
            set
            {
                // Setting null makes Trim throw, so a value is required. Trim strips whitespace at
                // both ends and the loop deletes every inner space, so " System.IO.File,
                // System.IO.Path " becomes "System.IO.File,System.IO.Path"; inner tabs are kept.
                _fullTypeNames = value;
                _fullTypeNames = _fullTypeNames.Trim();
                while (_fullTypeNames.Contains(" "))
                {
                    _fullTypeNames = _fullTypeNames.Replace(" ", @"");
                }
            }
        }

        [Description(@"Name of the method awaited call to avoid")]
        [ConfigurableProperty]
        public string MethodName
        {
            get
            {
                return _methodName;
            }

            set
            {
                // Only the ends are trimmed, and the name is passed as is to
                // RuleUtilities.SearchForMethodCall together with the method's case sensitivity.
                _methodName = value;
                _methodName = _methodName.Trim();
            }
        }

        public override string[] AutoCorrectionOptions
        {
            get
            {
                // The single option, at index 0, exists only after a match; with type
                // "System.IO.File" and method "ReadAllText" it reads Comment out
                // "System.IO.File.ReadAllText" method call.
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
            // Returns false without inspecting the element unless Constants.Version equals one of
            // the four listed strings.
            if (!(Constants.Version == @"11.0" || Constants.Version == @"12.0" || Constants.Version == @"14.0" || Constants.Version == @"15.0"))
            {
                return false;
            }
            var methodInfo = element as IMethodInfo;
            // Non-method elements and methods not marked async fail here before the body is
            // searched; the search runs last because it also records the finding.
            if (methodInfo != null && methodInfo.IsAsync && MethodBodyContainsCallToAvoid(methodInfo))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Comments out the statement recorded by the last successful Check, then makes the method
        /// the displayed element again; without a recorded statement, or if the element is not a
        /// method, nothing changes and false is returned.
        /// </summary>
        private bool Correct_0(IElementInfo elementInfo)
        {
            var methodInfo = elementInfo as IMethodInfo;
            if (methodInfo != null && _statementInfo != null)
            {
                _statementInfo.Comment();
                SetDisplayedElement(methodInfo);

                return true;
            }
            return false;
        }

        public DoNotCallSpecifiedAwaitMethodInAsyncMethod()
        {
            Title = TITLE;
            Severity = SEVERITY;
            Targets = AvailableTargets;
            Scopes = SCOPES;
        }

        public override string ID
        {
            get { return @"AS00011"; }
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
            // The base call runs first for every index, but only index 0, the single entry in
            // AutoCorrectionOptions, maps to an action.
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
            // The method is turned into a code-model routine, and without a routine or a body
            // Block there is nothing to search.
            var routine = CodeElementFactory.GetMethod(methodInfo);
            if (_fullTypeNames != null)
            {
                // Commas and semicolons both separate type names. Split never returns null, and
                // "A,,B" yields an empty middle entry that is passed on with the rest.
                var types = _fullTypeNames.Split(new[] { ',', ';' });
                if (types != null && routine != null && routine.Block != null)
                {
                    var invocationExpression = RuleUtilities.SearchForMethodCall(routine, types, _methodName, methodInfo.CaseSensitive);
                    // A call found without an await above it leaves every field untouched and
                    // counts as no match.
                    if (invocationExpression != null && ExpressionContainsAwait(invocationExpression))
                    {
                        // The statement is stored for Correct_0 and shown as the displayed
                        // element, while the type name falls back to the configured list if it
                        // cannot be resolved.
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
        /// Walks from the expression itself up through its parents while they are expressions, and
        /// returns true at the first Await node. The walk ends at the first parent that is not an
        /// expression, such as the enclosing statement. For a call written as await x.Foo() the
        /// await node lies on that chain; a call used as a plain statement gives false.
        /// </summary>
        private bool ExpressionContainsAwait(IExpression expression)
        {
            var innerExpression = expression;
            while (innerExpression != null)
            {
                if (innerExpression.ExpressionType == ExpressionType.Await)
                {
                    return true;
                }
                innerExpression = innerExpression.Parent as IExpression;
            }
            return false;
        }

        /// <summary>
        /// Climbs parents until one is an IStatement and wraps that statement for editing. Null is
        /// returned if the chain reaches a parent that is neither an expression nor a statement, or
        /// an expression with no parent.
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

        private string DetermineCallingType(IExpression invocationExpression, bool isCaseSensetive)
        {
            // The type name shown in messages is taken from a TypeReference expression that
            // FindByType locates within the call.
            var expression = invocationExpression.FindByType(ExpressionType.TypeReference);
            if (expression != null)
            {
                try
                {
                    // Evaluation fills expression.Value; a failure is logged and treated like an
                    // unresolved type.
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
            // The fallback is the whole configured list, so with "System.IO.File,System.IO.Path"
            // the option would read Comment out "System.IO.File,System.IO.Path.ReadAllText" method
            // call.
            return _fullTypeNames;
        }
    }
}
