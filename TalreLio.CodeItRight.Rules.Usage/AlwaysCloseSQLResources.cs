/*
 * Flags a method in which a local variable is created by `new SqlConnection`, or set from
 * `ExecuteReader`/`ExecuteReaderAsync` on a `SqlCommand`, but is neither declared in a `using`
 * statement nor followed by a `Close` or `Dispose` call on it. `Check` walks the routine's
 * variables. `CheckIfConnectionPresent` or `CheckIfReaderFactory` picks the declaring statement,
 * and `FindCollectionUsed`, `FindOpened` and `FindClosed` then scan the statements that follow it,
 * recursing into nested blocks. On the first violation `Check` stores the variable name and
 * statement in fields. `ViolationDescription`, `AutoCorrectionOptions`, `CorrectDescription` and
 * `Correct` read those fields, so they are meaningful only after a `Check` that returned true.
 * `Correct` wraps the stored declaration in a `using` block.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;

using TalreLio.CodeObjectModel.Reflection;

using TalreLio.CodeItRight.Sdk;
using TalreLio.CodeItRight.Sdk.Core;
using TalreLio.CodeItRight.Sdk.Core.Exceptions;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Core.Utils;
using TalreLio.CodeItRight.Sdk.Utils;

using ExpressionEvaluatorProxy = TalreLio.CodeItRight.Sdk.Core.Utils.ExpressionEvaluatorProxy;
using UnhandledExceptionManager = TalreLio.Core.ExceptionHandling.UnhandledExceptionManager;

namespace TalreLio.CodeItRight.Rules.Usage
{
	/// <summary>
	/// A custom rule checking that a SQL connection is always closed by the method that created it.
	/// </summary>
	[Serializable]
    [Category("TalreLio.Usage")]
    [ModificationDate("03/25/2013")]
    [FxCopMapping("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope")]
    [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "For testing purposes Type Factory class used here.")]
	public class AlwaysCloseSQLResources : TalreLioUsageRuleBase
    {
        #region Private Constants
        /// <summary>
        /// Rule metadata copied into the base-class properties by the constructor; the rule runs on
        /// methods only.
        /// </summary>
        private const string TITLE = "Always close SQL resources";
        private const SeverityLevel SEVERITY = SeverityLevel.Critical;
        private const RuleScopes SCOPES = RuleScopes.Method | RuleScopes.Runtime;
        private const RuleTargets AVAILABLE_TARGETS = RuleTargets.Method;

        /// <summary>
        /// Fully qualified type names a created object is matched against in
        /// `CheckIfConnectionPresent`; only this one connection class is recognized.
        /// </summary>
        private static readonly string[] _connectionClasses = new[] { "System.Data.SqlClient.SqlConnection" };
        /// <summary>
        /// Member names that `FindOpened` treats as opening the connection; the connection branch
        /// of `Check` reports nothing unless such a call is found.
        /// </summary>
        private static readonly string[] _openMethods = new[] { "Open" };
        /// <summary>
        /// Invocation member names that make `CheckIfReaderFactory` look at the receiver's type.
        /// </summary>
        private static readonly string[] _executeReaderMethods = new[] { "ExecuteReader", "ExecuteReaderAsync" };
        /// <summary>
        /// Holds a type name, not method names: the evaluated receiver of an `ExecuteReader` call
        /// must have this fully qualified name.
        /// </summary>
        private static readonly string[] _readerFactoryMethods = new[] { "System.Data.SqlClient.SqlCommand" };
        /// <summary>
        /// Used by `FindClosed` to recognize a release call and indexed by `Correct`, so index 0 is
        /// `Close` and index 1 is `Dispose`; reordering changes both.
        /// </summary>
        private static readonly string[] _closeMethods = new[] { "Close", "Dispose" };
        /// <summary>
        /// Member names that `FindCollectionUsed` treats as storing the variable into some
        /// container, which exempts it from the rule when the configurable option is on.
        /// </summary>
        private static readonly string[] _addMethodNames = new[] { "Add", "Insert", "Enqueue", "Push" };
        #endregion

        #region Private Fields
        /// <summary>
        /// Statement info of the flagged declaration, set by `Check` on a violation and read by
        /// `Correct_0`; it is not cleared when a later `Check` finds nothing.
        /// </summary>
        private IStatementInfo _statementInfo;
        /// <summary>
        /// Name of the flagged variable, used in the description texts and the correction caption;
        /// like `_statementInfo` it keeps its last value across `Check` calls that return false.
        /// </summary>
        private string _problemVariableName;
        /// <summary>
        /// When false, `Check` skips the collection scan entirely, so a variable added to a list is
        /// still reported.
        /// </summary>
        private bool _assumeThirdPartyMethodsCouldStoreResourceReferences;
        #endregion

        #region Constructors
        /// <summary>
		/// Initializes a new AlwaysCloseSQLResources instance.
		/// </summary>
		public AlwaysCloseSQLResources()
		{
			// `Targets` takes the overridable `AvailableTargets` rather than the constant, so a
			// subclass override would change it here.
			Title = TITLE;
			Severity = SEVERITY;
			Targets = AvailableTargets;
            Scopes = SCOPES;
        }

        #endregion

        #region Protected / Public Properties

        /// <summary>
        /// Identifier under which this rule is registered and reported.
        /// </summary>
        public override string ID { get { return "US00030"; } }
        /// <summary>
		/// Gets the targets where this rule can be performed.
		/// </summary>
		public override RuleTargets AvailableTargets
		{
			// Returns the method-only target constant.
			get { return AVAILABLE_TARGETS; }
		}
        /// <summary>
        /// Assume third-party methods could store resource references
        /// </summary>
        [ConfigurableProperty]
        [System.ComponentModel.Description("Assume third-party methods could store resource references")]
        public bool AssumeThirdPartyMethodsCouldStoreResourceReferences
        {
            // Backing field is read directly by `Check`; this property exists so the setting can
            // be configured.
            get { return _assumeThirdPartyMethodsCouldStoreResourceReferences; }
            set { _assumeThirdPartyMethodsCouldStoreResourceReferences = value; }
        }
        /// <summary>
        /// Gets the violation description.
        /// </summary>
        public override string ViolationDescription
        {
            get
            {
                // Without a current element, or when it is not a method, the description is empty.
                if (Element != null)
                {
                    IMethodInfo methodInfo = Element as IMethodInfo;
                    if (methodInfo != null)
                    {
                        // Return the description associated with the rule.
                        return GetUsageRulesViolationDescription(methodInfo.DisplayName, _problemVariableName);
                    }
                }

                // Also returned when the element is not an `IMethodInfo`.
                return string.Empty;
            }
        }
        #region Correction Properties
        /// <summary>
		/// Automatic correction that this rule offers
		/// </summary>
		public override string[] AutoCorrectionOptions
        {
            get
            {
                // One option only, so the user can pick index 0 (`Close`) in `Correct`. With
                // `_problemVariableName` "conn" the text reads `Enclose "conn" variable in "using"
                // block`.
                if (Element != null)
                    return new[]
                        {
                            String.Format(System.Globalization.CultureInfo.InvariantCulture, 
                                "Enclose \"{0}\" variable in \"using\" block", _problemVariableName)
                        };
                // An empty array means no correction is offered before an element is set.
                return new String[] {};
            }
        }
        /// <summary>
        /// Correction text from the base class's embedded resource for this rule type, formatted
        /// with the flagged variable name; empty when no element is set.
        /// </summary>
        public override string CorrectDescription
        {
            get
            {
                if (Element != null)
                    return GetUsageRulesFixDescription(_problemVariableName);

                return String.Empty;
            }
        }
        #endregion
        #endregion

        #region Public Methods
        #region Check Methods
        /// <summary>
        /// Returns true at the first offending variable and records it for description and
        /// correction. Returns false for non-methods, ASP/XAML files, non-routine methods, and when
        /// every variable passes.
        /// </summary>
        public override bool Check(IElementInfo element)
        {
            IMethodInfo methodInfo = element as IMethodInfo;
            if (methodInfo != null)
            {
                // Do not perform body analysis for asp(x) files, since Session, Request, etc. could be resources stored
                // generally Session is resource, but using is not correct decision here
                var projectFile = methodInfo.ProjectFile;
                if (projectFile != null)
                    if (ReservedKeywords.IsAspExtension(Path.GetExtension(projectFile.FullName)))
                        return false;
                    else if (ReservedKeywords.IsXamlExtension(Path.GetExtension(projectFile.FullName)))
                        return false; // The same is for Xaml
                // Only an `IRoutine` exposes `Variables`; any other method shape yields no
                // violation.
                var method = CodeElementFactory.GetMethod(methodInfo);
                var routine = method as IRoutine;
                if (routine != null)
                {
                    foreach (var variable in routine.Variables)
                    {
                        IStatement variableStatement = null;
                        string typeName = String.Empty;
                        bool isConnectionPresent = false;
                        // Only initialized variables are examined. The connection test runs first
                        // and the reader test only when it fails. If neither matches,
                        // `variableStatement` stays null and the variable is skipped.
                        if (variable.InitExpression != null)
                            if (CheckIfConnectionPresent(methodInfo, variable, ref variableStatement, ref typeName))
                                isConnectionPresent = true;
                            else
                                CheckIfReaderFactory(methodInfo, variable, ref variableStatement, ref typeName);
                        // A declaration that is itself a `using`, or sits directly inside one, is
                        // already released and is skipped.
                        if (variableStatement != null && variableStatement.StatementType != StatementType.Using)
                            if (variableStatement.Parent == null || variableStatement.Parent.StatementType != StatementType.Using)
                            {
                                // We do not need to output violation if the SqlConnection is in some collection,
                                // since it is not managing it's lifetime independently
                                int startIndex = 0;
                                // Scan range: with no parent the whole method block from index 0,
                                // including the declaration; otherwise the parent's statements
                                // after it. A declaration at index 2 of its parent gives
                                // `startIndex` 3.
                                var statements = method.Block.Statements;
                                if (variableStatement.Parent != null)
                                {
                                    statements = variableStatement.Parent.Statements;
                                    startIndex = statements.IndexOf(variableStatement) + 1;
                                }
                                var variableClassContent = variable;
                                // Starts equal to `startIndex`. For connections `FindOpened` moves
                                // it to the statement holding the `Open` call so the close search
                                // begins there.
                                int openedIndex = startIndex;
                                if (variableClassContent != null)
                                {
                                    // Equivalent to "option off, or no Add/Insert/Enqueue/Push
                                    // call passes the variable" in the statements after the
                                    // declaration.
                                    if (!_assumeThirdPartyMethodsCouldStoreResourceReferences ||
                                        (_assumeThirdPartyMethodsCouldStoreResourceReferences
                                        && !FindCollectionUsed(variableClassContent.Name, statements,
                                            startIndex, methodInfo.CaseSensitive)))
                                    {
                                        bool closeIsRequired = true;
                                        // Readers need no `Open`. A connection is reported only if
                                        // some `Open` call follows and no matching
                                        // `Close`/`Dispose` is found from that statement on, so a
                                        // connection never opened is not flagged.
                                        if (!isConnectionPresent
                                            || (isConnectionPresent && FindOpened(variableClassContent.Name,
                                                statements, ref openedIndex,
                                                methodInfo.CaseSensitive)))
                                            if (!FindClosed(variableClassContent.Name, statements, openedIndex,
                                                methodInfo.CaseSensitive))
                                            {
                                                // State for `ViolationDescription`,
                                                // `CorrectDescription` and `Correct`; the displayed
                                                // element becomes the declaration, and remaining
                                                // variables are not examined.
                                                _problemVariableName = variableClassContent.Name;
                                                _statementInfo = CodeElementInfoFactory.GetStatementInfo(variableStatement);
                                                SetDisplayedElement(_statementInfo);
                                                return true;
                                            }
                                    }
                                }
                            }
                    }
                }
            }

            return false;
        }

        #endregion

        #region Correct Methods
        /// <summary>
        /// The base implementation runs first. Index 0 passes `Close` and index 1 `Dispose` to
        /// `Correct_0`; any other index returns false without changes.
        /// </summary>
        public override bool Correct(int correctionOptionIndex)
        {
            base.Correct(correctionOptionIndex);
            switch (correctionOptionIndex)
            {
                case 0:
                    return Correct_0(Element, _closeMethods[correctionOptionIndex]);
                case 1:
                    return Correct_0(Element, _closeMethods[correctionOptionIndex]);
            }

            return false;
        }
        #endregion
        #endregion

        #region Private Methods
        #region Correct Methods

        /// <summary>
        /// Both close methods lead to the same change: the stored declaration is wrapped in
        /// `using`. Throws when no element is given and returns false when it is not a method, or
        /// when `Check` stored no statement that still resolves.
        /// </summary>
        private bool Correct_0(IElementInfo elementInfo, string closeMethodName)
        {
            if (elementInfo == null)
                throw new CirCorrectException("Internal error - The element not specified.");
            var methodInfo = elementInfo as IMethodInfo;
            if (methodInfo != null)
                if (_statementInfo != null)
                {
                    var statement = CodeElementFactory.GetStatement(_statementInfo);
                    if (statement != null)
                    {
                        RuleUtilities.WrapInUsing(statement);
                        // After editing, the displayed element goes back from the statement to the
                        // enclosing method.
                        SetDisplayedElement(methodInfo);
                        return true;
                    }
                }
            return false;
        }
        #endregion

        /// <summary>
        /// Builds a call text from the stored variable name. For example "conn" and "Close" give
        /// `conn.Close()`, and C++ appends a semicolon.
        /// </summary>
        private string GetCodeToInsert(ProjectInfoLanguage language, string closeMethod)
        {
            string statementText = _problemVariableName + "." + closeMethod + "()";
            if (language == ProjectInfoLanguage.CPlusPlus) statementText += ";";
            return statementText;
        }

        
        /// <summary>
        /// Climbs the `Parent` chain to the nearest `BlockArg` expression. Returns null when none
        /// exists or when a parent is not an `IExpression`, so null means the expression is not
        /// inside a call argument.
        /// </summary>
        private static IExpression GetArgumentExpressionFromParent(IExpression parentExpression)
        {
            IExpression expression = parentExpression;
            while (expression != null && expression.ExpressionType != ExpressionType.BlockArg)
                expression = expression.Parent as IExpression;
            return expression;
        }
        
        /// <summary>
        /// Sets the out values only for `x.ExecuteReader(...)` where `x` evaluates to `SqlCommand`
        /// and the call is not itself an argument of another call. Otherwise, or if evaluation
        /// throws, they keep their prior values.
        /// </summary>
        private void CheckIfReaderFactory(IMethodInfo methodInfo, IVariable variable, ref IStatement variableStatement, ref string typeName)
        {
            IExpression callExpression = variable.InitExpression.FindByType(ExpressionType.Invocation);
            if (callExpression != null)
            {
                IExpression identifierExpression = callExpression.FindByType(ExpressionType.MemberAccess);
                IExpression itemExpression = callExpression.FindByType(ExpressionType.SimpleName);
                // The member access must carry exactly one identifier that matches the reader
                // method list.
                if (itemExpression != null && identifierExpression != null && identifierExpression.Identifiers != null &&
                    identifierExpression.Identifiers.Count == 1 &&
                    FindInArray(_executeReaderMethods, identifierExpression.Identifiers[0].Name, methodInfo.CaseSensitive) != -1)
                {
                    try
                    {
                        // Evaluation resolves the receiver's name; the reader is flagged only
                        // when the call is on a SqlCommand.
                        ExpressionEvaluatorProxy.Evaluate(itemExpression, methodInfo.CaseSensitive);
                        if (itemExpression.Value is IType)
                        {
                            IType type = (IType)itemExpression.Value;
                            if (FindInArray(_readerFactoryMethods, type.FullyQualifiedName, methodInfo.CaseSensitive) != -1)
                            {
                                // check, if this object creation expression in resources using declaration
                                IExpression argumentExpression = GetArgumentExpressionFromParent(callExpression.Parent as IExpression);
                                // A reader created inside an argument is handed to other code, so
                                // this rule stays silent for it.
                                if (argumentExpression != null)
                                {
                                    // We can not be sure, that somewhere else it is not closed.
                                    return;
                                }
                                variableStatement = variable.Statement;
                                typeName = type.FullyQualifiedName;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Evaluation failures are logged and swallowed, so one unresolvable
                        // variable does not stop the scan of the others.
                        UnhandledExceptionManager.LogExceptionHandler(ex);
                    }
                }
            }
        }

        /// <summary>
        /// Returns true and fills the declaring statement and type name when the initializer
        /// contains a creation expression whose evaluated type is `SqlConnection`. Returns false
        /// when there is no creation, the type does not match, or evaluation throws (logged).
        /// </summary>
        private bool CheckIfConnectionPresent(IMethodInfo methodInfo, IVariable variable, ref IStatement variableStatement, ref string typeName)
        {
            IExpression objectCreateExpression = variable.InitExpression.FindByType(ExpressionType.Creation);
            if (objectCreateExpression != null && objectCreateExpression.Identifiers != null && objectCreateExpression.Identifiers.Count > 0)
            {
                try
                {
                    ExpressionEvaluatorProxy.Evaluate(objectCreateExpression, methodInfo.CaseSensitive);
                    if (objectCreateExpression.Value is IType)
                    {
                        IType type = (IType)objectCreateExpression.Value;
                        int findIndex = FindInArray(_connectionClasses, type.FullyQualifiedName, methodInfo.CaseSensitive);
                        if (findIndex != -1)
                        {
                            variableStatement = variable.Statement;
                            typeName = type.FullyQualifiedName;
                            return true;
                        }
                    }
                }
                catch (Exception ex)
                {
                    UnhandledExceptionManager.LogExceptionHandler(ex);
                }
            }
            return false;
        }

        /// <summary>
        /// Linear search returning the first matching index, or -1; an empty array always gives -1.
        /// </summary>
        private int FindInArray(string[] array, string value, bool caseSensetive)
        {
            int arrayLength = array.Length;
            for (int index = 0; index < arrayLength; ++index)
            {
                if (CompareStrings(array[index], value, caseSensetive))
                    return index;
            }
            return -1;
        }

        /// <summary>
        /// Lengths must match first; then `ignoreCase` is the inverse of the flag, so "close"
        /// equals "Close" only when the comparison is case-insensitive.
        /// </summary>
        private bool CompareStrings(string left, string right, bool caseSensetive)
        {
            if (left.Length == right.Length && String.Compare(left, right, !caseSensetive) == 0)
                return true;
            return false;
        }
        
        /// <summary>
        /// Looks for an Add/Insert/Enqueue/Push call whose argument contains a single-identifier
        /// name equal to the variable, such as `list.Add(conn)`, from `index` on in this list and
        /// from 0 in every nested list.
        /// </summary>
        private bool FindCollectionUsed(string variableName, StatementCollection statements, int index, bool caseSensitive)
        {
            if (statements != null)
            {
                int statementsLength = statements.Count;
                for (; index < statementsLength; ++index)
                {
                    IStatement statement = statements[index];
                    {
                        int expressionsCount = statement.Expressions.Count;
                        for (int e = 0; e < expressionsCount; ++e)
                        {
                            IExpression expression = statement.Expressions[e];
                            {
                                IExpression methodCallExpression = expression.FindByType(ExpressionType.Invocation);
                                if (methodCallExpression != null)
                                {
                                    IExpression identifierExpression = methodCallExpression.FindByType(ExpressionType.MemberAccess);
                                    IExpression memberReferenceExpression = methodCallExpression.FindByType(ExpressionType.SimpleName);
                                    if (identifierExpression != null && memberReferenceExpression != null &&
                                        identifierExpression.Identifiers != null && identifierExpression.Identifiers.Count == 1 &&
                                        methodCallExpression.InnerExpressions.Count == 2 &&
                                        FindInArray(_addMethodNames, identifierExpression.Identifiers[0].Name, caseSensitive) != -1)
                                    {
                                        // The call must have exactly two inner expressions; the
                                        // second is taken as the argument list and each of its
                                        // entries is inspected.
                                        IExpression argumentExpression = methodCallExpression.InnerExpressions[1];
                                        int innerExpressionLengh = argumentExpression.InnerExpressions.Count;
                                        for (int a = 0; a < innerExpressionLengh; ++a)
                                        {
                                            // Only a single-identifier simple name in an
                                            // argument is compared with the variable name.
                                            IExpression blockArgExpression = argumentExpression.InnerExpressions[a].FindByType(ExpressionType.SimpleName);
                                            if (blockArgExpression != null && blockArgExpression.Identifiers != null && blockArgExpression.Identifiers.Count == 1)
                                            {
                                                string blockArgValue = blockArgExpression.Identifiers[0].Name;
                                                if (CompareStrings(variableName, blockArgValue, caseSensitive))
                                                    return true;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // Nested blocks are searched in full, whatever their position relative to the
                    // declaration.
                    if (FindCollectionUsed(variableName, statement.Statements, 0, caseSensitive))
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Advances `openedIndex` until a statement holding a recognized `Open` call is found. The
        /// variable name is not compared, so an `Open` on any object counts. A hit inside a nested
        /// block leaves the index at the enclosing statement.
        /// </summary>
        private bool FindOpened(string variableName, StatementCollection statements, ref int openedIndex, bool caseSensitive)
        {
            if (statements != null)
            {
                int statementsLength = statements.Count;
                while (openedIndex < statementsLength)
                {
                    IStatement statement = statements[openedIndex];
                    int expressionsCount = statement.Expressions.Count;
                    for (int e = 0; e < expressionsCount; ++e)
                    {
                        IExpression expression = statement.Expressions[e];
                        IExpression methodCallExpression = expression.FindByType(ExpressionType.Invocation);
                        if (methodCallExpression != null)
                        {
                            IExpression identifierExpression = methodCallExpression.FindByType(ExpressionType.MemberAccess);
                            IExpression memberReferenceExpression = methodCallExpression.FindByType(ExpressionType.SimpleName);
                            if (identifierExpression != null && memberReferenceExpression != null &&
                                identifierExpression.Identifiers != null && identifierExpression.Identifiers.Count == 1 &&
                                methodCallExpression.InnerExpressions.Count == 2 &&
                                FindInArray(_openMethods, identifierExpression.Identifiers[0].Name, caseSensitive) != -1)
                            {
                                return true;
                            }
                        }
                    }
                    // Each nested list is scanned from 0 with its own index, so the caller's
                    // `openedIndex` records only the position in the list passed in.
                    int newIndex = 0;
                    if (FindOpened(variableName, statement.Statements, ref newIndex, caseSensitive))
                        return true;
                    // Reached only when neither this statement nor its nested blocks hold an
                    // `Open` call.
                    ++openedIndex;
                }
            }
            return false;
        }

        /// <summary>
        /// Scans from `openedIndex` inclusive, so a `Close` inside the same statement as `Open`
        /// counts. Nested statement lists are searched from 0 by recursion.
        /// </summary>
        private bool FindClosed(string variableName, StatementCollection statements, int openedIndex, bool caseSensitive)
        {
            if (statements != null)
            {
                int statementsLength = statements.Count;
                for (; openedIndex < statementsLength; ++openedIndex)
                {
                    IStatement statement = statements[openedIndex];
                    int expressionsCount = statement.Expressions.Count;
                    for (int e = 0; e < expressionsCount; ++e)
                    {
                        IExpression expression = statement.Expressions[e];
                        IExpression methodCallExpression = expression.FindByType(ExpressionType.Invocation);
                        if (methodCallExpression != null)
                        {
                            IExpression identifierExpression = methodCallExpression.FindByType(ExpressionType.MemberAccess);
                            IExpression memberReferenceExpression = methodCallExpression.FindByType(ExpressionType.SimpleName);
                            // Unlike Open, a Close or Dispose call counts only when it is called
                            // on the variable itself.
                            if (identifierExpression != null && memberReferenceExpression != null &&
                                identifierExpression.Identifiers != null && identifierExpression.Identifiers.Count == 1 &&
                                methodCallExpression.InnerExpressions.Count == 2 &&
                                FindInArray(_closeMethods, identifierExpression.Identifiers[0].Name, caseSensitive) != -1 &&
                                memberReferenceExpression.Identifiers != null && memberReferenceExpression.Identifiers.Count == 1 &&
                                CompareStrings(variableName, memberReferenceExpression.Identifiers[0].Name, caseSensitive))
                            {
                                return true;
                            }
                        }
                    }
                    if (FindClosed(variableName, statement.Statements, 0, caseSensitive))
                        return true;
                }
            }
            return false;
        }
        #endregion
    }


}
