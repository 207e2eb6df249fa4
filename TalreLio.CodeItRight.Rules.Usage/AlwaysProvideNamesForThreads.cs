/*
 * Flags a method local created with new System.Threading.Thread when the statement right after its
 * declaration does not assign a Name member. Check resolves each variable's creation expression
 * through CheckIfThreadVariable and inspects only the following statement with
 * CheckIfStatementIsThreadName. It stores the first offending variable's name and declaring
 * statement in fields. Correct_0 uses that stored state to insert a Name assignment after the
 * declaration, so Check must run first.
 */
using System;
using System.Globalization;
using TalreLio.CodeItRight.Sdk;
using TalreLio.CodeItRight.Sdk.Core;
using TalreLio.CodeItRight.Sdk.Core.Exceptions;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Core.Utils;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.ExceptionHandling;

namespace TalreLio.CodeItRight.Rules.Usage
{
    /// <summary>
    /// Provides names to threads, this helps when debugging multithreaded applications.
    /// </summary>
    [Serializable]
    [CategoryAttribute("TalreLio.Usage")]
    [ModificationDate("03/25/2013")]
    public class AlwaysProvideNamesForThreads : TalreLioUsageRuleBase
    {
        #region Constants

        /// <summary>
        /// Compared by length and then with string.Compare, honouring the method's case
        /// sensitivity.
        /// </summary>
        private const string ThreadClass = "System.Threading.Thread";
        private const string NameProperty = "Name";
        private const string TITLE = "Always provide names for threads";
        private const SeverityLevel SEVERITY = SeverityLevel.Warning;
        private const RuleScopes SCOPES =
            RuleScopes.ClassDiagram |
            RuleScopes.ClassView |
            RuleScopes.Document |
            RuleScopes.ErrorList |
            RuleScopes.File |
            RuleScopes.Project |
            RuleScopes.Solution |
            RuleScopes.SourceControl;
        private const RuleTargets AVAILABLE_TARGETS = RuleTargets.Method;

#endregion

#region Methods

        /// <summary>
        /// The option text is built from the method's DisplayName, while the inserted code in
        /// Correct_0 uses methodInfo.Name.
        /// </summary>
        public override string[] AutoCorrectionOptions
        {
            get
            {
                if (Element != null)
                {
                    var method = Element as IMethodInfo;
                    if (method != null)
                        return new[] { string.Format(CultureInfo.InvariantCulture, "Set a thread name to \"{0}Thread\"", method.DisplayName) };
                }
                return new string[0];
            }
        }

        /// <summary>
        /// Returns true at the first Thread variable whose next statement does not set a name;
        /// remaining variables are not checked in that pass.
        /// </summary>
        public override bool Check(IElementInfo element)
        {
            var methodInfo = element as IMethodInfo;
            if (methodInfo != null)
            {
                var method = CodeElementFactory.GetMethod(methodInfo);
                var routine = method as IRoutine;
                if (routine != null)
                {
                    var variables = routine.Variables;
                    if (variables != null)
                    {
                        int variablesCount = variables.Count;
                        for (int i = 0; i < variablesCount; i++)
                        {
                            IVariable variable = variables[i];
                            var statement = CheckIfThreadVariable(ThreadClass, methodInfo, variable);
                            if (statement != null)
                            {
                                int endIndex = 0;
                                // With no parent block, the declaration is looked up in the
                                // method's top-level statements.
                                var statementCollection = statement.Parent == null
                                                              ? method.Block.Statements
                                                              : statement.Parent.Statements;
                                // For example, a declaration at index 4 means only the statement
                                // at index 5 is inspected. A Name assignment placed further down
                                // is not recognised.
                                endIndex = statementCollection.IndexOf(statement) + 1;
                                var validName = CheckIfStatementIsThreadName(statementCollection, endIndex, methodInfo.CaseSensitive);
                                if (!validName)
                                {
                                    // Stored for Correct_0, which needs both the variable name and
                                    // the statement to insert after.
                                    _threadVariableName = variable.Name;
                                    _statementInfo = CodeElementInfoFactory.GetStatementInfo(statement);

                                    SetDisplayedElement(_statementInfo);
                                    return true;
                                }
                            }
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Builds a Name assignment and inserts it directly after the stored declaration. It
        /// returns false when Check left no statement or no variable name, and it throws
        /// CirCorrectException on a null element.
        /// </summary>
        private bool Correct_0(IElementInfo elementInfo)
        {
            if (elementInfo == null)
            {
                throw new CirCorrectException("Internal error - The element not specified.");
            }

            var methodInfo = elementInfo as IMethodInfo;
            if (methodInfo != null && _statementInfo != null && _threadVariableName != null &&
                _threadVariableName.Length > 0)
            {
                // For example, variable worker in method Run gives worker.Name = "RunThread", and
                // C# projects then get a trailing ";".
                var insertText = _threadVariableName + ".Name = \"" + methodInfo.Name + "Thread\"";

                // When the project or its language is unavailable, C# is assumed, so a semicolon
                // is appended.
                ProjectInfoLanguage language = ProjectInfoLanguage.CSharp;
                if (methodInfo.ProjectFile != null && methodInfo.ProjectFile.Project != null)
                    language = methodInfo.ProjectFile.Project.Language;

                if (language == ProjectInfoLanguage.CSharp)
                    insertText += ";";

                methodInfo.InsertCodeBlockAfterStatement(insertText, _statementInfo);
                return true;
            }

            return false;
        }

        #endregion

        #region Constructors

        public AlwaysProvideNamesForThreads()
        {
            Title = TITLE;
            Severity = SEVERITY;
            Targets = AvailableTargets;
            Scopes = SCOPES;
        }

        #endregion

        public override string ID
        {
            get { return "US00027"; }
        }

        public override RuleTargets AvailableTargets
        {
            get { return AVAILABLE_TARGETS; }
        }

#region Properties

        public override string ViolationDescription
        {
            get
            {
                if (Element != null)
                {
                    var method = Element as IMethodInfo;
                    if (method != null)
                        return GetUsageRulesViolationDescription(method.DisplayName);
                }
                return string.Empty;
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
                        return GetUsageRulesFixDescription(method.DisplayName);
                }
                return string.Empty;
            }
        }
#endregion

#region Methods

        /// <summary>
        /// Only option 0 exists; any other index returns false without changing code.
        /// </summary>
        public override bool Correct(int correctionOptionIndex)
        {
            base.Correct(correctionOptionIndex);

            switch (correctionOptionIndex)
            {
                case 0:
                    return Correct_0(Element);
            }
            
            return false;
        }

        /// <summary>
        /// Returns the declaring statement when the first creation expression in the initializer
        /// evaluates to System.Threading.Thread, and null otherwise. Evaluation exceptions are
        /// logged and produce null.
        /// </summary>
        private static IStatement CheckIfThreadVariable(string threadClass, IMethodInfo methodInfo, IVariable variable)
        {
            if (variable != null && variable.InitExpression != null)
            {
                var newExpression = variable.InitExpression.FindByType(ExpressionType.Creation);
                if (newExpression != null && newExpression.Identifiers != null && newExpression.Identifiers.Count > 0)
                {
                    try
                    {
                        ExpressionEvaluatorProxy.Evaluate(newExpression, methodInfo.CaseSensitive);
                        var type = newExpression.Value as IType;
                        if (type != null)
                        {
                            if (type.FullyQualifiedName.Length == threadClass.Length &&
                                string.Compare(type.FullyQualifiedName, threadClass, !methodInfo.CaseSensitive) == 0)
                            {
                                return variable.Statement;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        UnhandledExceptionManager.LogExceptionHandler(ex);
                    }
                }
            }

            return null;
        }

        private static bool CheckIfStatementIsThreadName(StatementCollection statements, int indexToCheck,
                                                         bool caseSensetive)
        {
            // When the declaration is the last statement, the index is out of range and the result
            // is false, so that thread is flagged.
            if (statements != null && statements.Count > indexToCheck)
            {
                var expressions = statements[indexToCheck].Expressions;
                if (expressions != null)
                {
                    int expressionCount = expressions.Count;
                    for (int i = 0; i < expressionCount; i++)
                    {
                        var expression = expressions[i];
                        // Only top-level assignment expressions of the statement are considered,
                        // and any member access whose single identifier is Name counts, whatever
                        // object it is on.
                        if (expression.ExpressionType == ExpressionType.Assignment)
                        {
                            var memberAccessExpression = expression.FindByType(ExpressionType.MemberAccess);
                            if (memberAccessExpression != null && memberAccessExpression.Identifiers != null &&
                                memberAccessExpression.Identifiers.Count == 1)
                            {
                                var memberName = memberAccessExpression.Identifiers[0].Name;
                                if (memberName.Length == NameProperty.Length &&
                                    string.Compare(NameProperty, memberName, !caseSensetive) == 0)
                                {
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

#region Fields
        /// <summary>
        /// Both fields hold the result of the last successful Check and persist until a later Check
        /// flags another variable.
        /// </summary>
        IStatementInfo _statementInfo;
        string _threadVariableName;
#endregion
    }
}
