/*
 * Reports a method that creates a Task with new into a local variable and never calls Start with
 * no arguments on that variable afterwards, as rule AS00001 with no automatic correction. Check
 * first filters methods through IsRequiredTypeMethod, then scans the routine's local variables.
 * For each variable whose initializer creates an object whose first identifier matches
 * TaskTypeShortName, Check hands the statements after the declaration to FoundViolation.
 * FoundViolation relies on GetArgumentsExpression, HasArguments and CompareStrings to recognise a
 * matching variable.Start() call. The first violating variable name is kept in
 * _problemVariableName for the violation text.
 */
using System;

using TalreLio.CodeObjectModel.Reflection;
using TalreLio.CodeItRight.Sdk;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Exceptions;

namespace TalreLio.CodeItRight.Rules.Async
{
    [Serializable]
    [ModificationDateAttribute("02/13/2013")]
    [CategoryAttribute("TalreLio.Async")]
    public class CallStartOnTaskBeforeInstantiating : TalreLioAsyncRuleBase
    {
        #region Fields

        /// <summary>
        /// Name of the call that clears a violation; it is also passed into the violation text.
        /// </summary>
        private static readonly string _methodName = "Start"; 

        private const string TITLE = "Call Start on the Task object before instantiating";
        private const SeverityLevel SEVERITY = SeverityLevel.Information;
        private const RuleScopes SCOPES = RuleScopes.WholeSolution | RuleScopes.WholeProject | RuleScopes.Class | RuleScopes.Structure | RuleScopes.Method;
        private const RuleTargets AVAILABLE_TARGETS = RuleTargets.Method;
        /// <summary>
        /// Name of the first local found without a Start call; it is set only on a violation and
        /// read by ViolationDescription.
        /// </summary>
        private string _problemVariableName;

        #endregion

        #region Properties

        /// <summary>
        /// Returns the single manual-fix hint when Element is a method, and an empty array
        /// otherwise.
        /// </summary>
        public override string[] AutoCorrectionOptions
        {
            get
            {
                if (Element != null)
                {
                    var method = Element as IMethodInfo;
                    if (method != null)
                    {
                        string fixDescription = "Call \"Start\" on the Task object before instantiating manually";
                        return new string[] { 
                                              fixDescription 
                                            };
                    }
                }

                return new string[0];
            }
        }

        public override bool SkipOnCheckAll
        {
            get { return true; }
        }

        /// <summary>
        /// The getter is always false; assigned values only reach _canCorrect.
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

        #endregion

        #region Methods

        public override bool Check(IElementInfo element)
        {
            // Any Constants.Version other than these four strings disables the rule before the
            // element is examined.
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
                // This filter decides which methods are scanned at all; whether the method is
                // async is not tested in this rule.
                if (!IsRequiredTypeMethod(methodInfo))
                {
                    return false;
                }
            }

                var method = CodeElementFactory.GetMethod(methodInfo);
                if (method != null)
                {
                    // The code element is used as an IRoutine to reach its local variable list;
                    // without variables the method is not reported.
                    var routine = (IRoutine)method;
                    if(routine == null){ return false;}

                    var variables = routine.Variables;
                    if(variables == null){ return false;}

                    for (int i = 0, iCount = variables.Count; i < iCount; i++)
                    {
                        var variable = variables[i];
                        IStatement variableState = null;     
                        // Only variables initialized by a creation expression are candidates; a
                        // Task obtained from a method call or assigned later is not examined.
                        if (variable.InitExpression != null)
                        {
                            var instanceCreation = variable.InitExpression.FindByType(ExpressionType.Creation);
                            if (instanceCreation != null && 
                                instanceCreation.Identifiers != null && 
                                instanceCreation.Identifiers.Count > 0)
                            {
                                IIdentifier identifierType = instanceCreation.Identifiers.FirstItem;
                                // The length test rejects names of a different length before the
                                // string comparison runs. The comparison ignores case when the
                                // method is not case-sensitive, so new task() matches Task in a
                                // case-insensitive project but not in a case-sensitive one.
                                if (identifierType.Name != null &&
                                    identifierType.Name.Length == TaskTypeShortName.Length &&
                                    string.Compare(identifierType.Name,
                                                   TaskTypeShortName,
                                                   !methodInfo.CaseSensitive
                                                       ) == 0)
                                {
                                    variableState = variable.Statement;
                                }
                            }
                        }

                        if (variableState != null)
                        {
                            // The search starts after the declaration. When the declaring
                            // statement has a parent, its sibling statements are scanned from the
                            // next index; for example, a declaration at index 2 starts the scan at
                            // index 3. Without a parent, the scan starts at index 0 of the
                            // method's own block. If IndexOf finds nothing it returns -1, so the
                            // scan also starts at 0.
                            int index = 0;
                            var statements = method.Block.Statements;
                            if (variableState.Parent != null)
                            {
                                statements = variableState.Parent.Statements;
                                index = statements.IndexOf(variableState) + 1;
                            }

                            // Only locals are checked; a variable that is not an ILocalVariable is
                            // skipped even when it holds a new Task.
                            var variableRef = variable as ILocalVariable;
                            if (variableRef != null && FoundViolation(variableRef.Name, statements, index))
                            {
                                // Check stops at the first violating variable, so at most one name
                                // is reported per method.
                                _problemVariableName = variableRef.Name;
                                _canCorrect = false;
                                return true;
                            }
                        }
                    }
                }           

            return false;
        }
        #endregion

        #region Constructors

        public CallStartOnTaskBeforeInstantiating() :
            base()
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
            get { return "AS00001"; }
        }

        public override RuleTargets AvailableTargets
        {
            get { return AVAILABLE_TARGETS; }
        }

        public override string ViolationDescription
        {
            get
            {
                if (Element != null)
                {
                    var method = Element as IMethodInfo;
                    if (method != null)
                    {
                        return GetAsyncRulesViolationDescription(method.Name, _methodName, TaskTypeName, _problemVariableName);
                    }
                }

                return String.Empty;
            }
        }

        public override string CorrectDescription
        {
            get
            {
                if (Element != null)
                {
                    var method = Element as IMethodInfo;
                    if (method != null)
                    {
                        return GetAsyncRulesFixDescription();
                    }
                }

                return String.Empty;
            }
        }

        public override bool Correct(int correctionOptionIndex)
        {
            return false;
        }

        #endregion

        #region private helper functions

        /// <summary>
        /// Returns true, meaning a violation, when no statement from index on, and no statement
        /// nested in them, contains an argument-free Start call on variableName. It returns false
        /// as soon as such a call is found, either directly or through the recursive call on a
        /// statement's nested Statements, which starts at index 0. A null collection counts as no
        /// call found. For t.Start() following var t = new Task(...), the first matching statement
        /// ends the search with false.
        /// </summary>
        private bool FoundViolation(string variableName, StatementCollection statements, int index)
        {
            if (statements != null)
            {
                for (int i = index, iCount = statements.Count; i < iCount; i++)
                {
                    var statement = statements[i];
                    for (int j = 0, jCount = statement.Expressions.Count; j < jCount; j++)
                    {
                        var expr = statement.Expressions[j];
                        var assign = expr.FindByType(ExpressionType.Invocation);
                        if (assign != null)
                        {
                            var method = assign.FindByType(ExpressionType.MemberAccess);
                            var variable = assign.FindByType(ExpressionType.SimpleName);

                            var argumentsExpression = GetArgumentsExpression(assign);
                            // All five conditions must hold: a member access and a simple name
                            // inside the invocation, no arguments, a member name equal to Start,
                            // and a simple name equal to the variable. So t.Start(scheduler) does
                            // not count, because it has arguments.
                            if (method != null &&
                                variable != null &&
                                !HasArguments(argumentsExpression) &&
                                CompareStrings(method, method.Identifiers[0].Name, _methodName) &&
                                CompareStrings(variable, variable.Identifiers[0].Name, variableName))
                            {
                                return false;
                            }
                        }
                    }

                    if (!FoundViolation(variableName, statement.Statements, 0))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// A missing argument list and an empty one both count as no arguments.
        /// </summary>
        private bool HasArguments(IExpression arguments)
        {
            if (arguments == null)
            {
                return false;
            }
            if (arguments.InnerExpressions.Count == 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Treats the invocation's second inner expression as the argument slot. It returns that
        /// expression when it is an ArgumentList, or otherwise the first ArgumentList found inside
        /// it. An invocation with fewer than two inner expressions yields null, which HasArguments
        /// treats as no arguments.
        /// </summary>
        private IExpression GetArgumentsExpression(IExpression invocationExpr)
        {
            if (invocationExpr.InnerExpressions.Count > 1)
            {
                var argExpr = invocationExpr.InnerExpressions[1];
                if (argExpr != null)
                {
                    if (argExpr.ExpressionType == ExpressionType.ArgumentList)
                    {
                        return argExpr;
                    }
                    else
                    {
                        return argExpr.FindByType(ExpressionType.ArgumentList);
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Case sensitivity comes from the project that owns the expression, and defaults to
        /// case-insensitive when no project is known. Strings of different length are unequal
        /// without any comparison, for example Start and Starts. Equal-length strings are compared
        /// with the invariant culture, ignoring case unless the project is case-sensitive.
        /// </summary>
        private bool CompareStrings(IExpression member, string left, string right)
        {
            bool caseSensitive = false;
            if (member.ProjectFile != null &&
                        member.ProjectFile.Project != null)
            {
                caseSensitive = member.ProjectFile.Project.CaseSensitive;
            }

            if (left.Length == right.Length)
            {
                return string.Compare(left, right,
                        caseSensitive ? StringComparison.InvariantCulture : StringComparison.InvariantCultureIgnoreCase) == 0;
            }

            return false;
        }

        #endregion
    }
}
