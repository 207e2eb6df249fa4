/*
 * Flags a method local that is created as one of a fixed set of reader, writer or stream classes,
 * or returned by a File or FileInfo opening method, when no Close or Dispose call on it follows.
 * Check walks the method's variables, classifies each initializer with CheckIfInstantiated and
 * then CheckIfFactoryMethod, and scans the statements after the declaration with
 * FindCollectionUsed and FindClosed, recursing into nested blocks. The first offending variable's
 * name and declaring statement are kept in fields. Correct, the descriptions and the correction
 * option text read those fields, so Check must run before them. The fix wraps the stored statement
 * in a using block.
 */
using System;
using System.Globalization;
using System.IO;
using TalreLio.CodeItRight.Sdk;
using TalreLio.CodeItRight.Sdk.Core;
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
    /// Ensures all standard IO streams are closed when created.
    /// </summary>
    [Serializable]
    [CategoryAttribute("TalreLio.Usage")]
    [ModificationDate("03/25/2013")]
    [FxCopMapping("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope")]
    public class AlwaysCloseStandardIOStreams : TalreLioUsageRuleBase
    {
        #region Constants

        private const string TITLE = "Always close standard IO streams";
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
        /// <summary>
        /// Only methods are targeted, so Check and Correct_0 expect an IMethodInfo and fall through
        /// to false for any other element.
        /// </summary>
        private const RuleTargets AVAILABLE_TARGETS = RuleTargets.Method;

        #endregion

        #region Properties

        /// <summary>
        /// The backing bool field defaults to false, so the collection-use exemption in Check is
        /// off unless this is configured.
        /// </summary>
        [ConfigurablePropertyAttribute]
        [System.ComponentModel.DescriptionAttribute("Assume third-party methods could store resource references")]
        public bool AssumeThirdPartyMethodsCouldStoreResourceReferences
        {
            get { return _assumeThirdPartyMethodsCouldStoreResourceReferences; }
            set { _assumeThirdPartyMethodsCouldStoreResourceReferences = value; }
        }

        /// <summary>
        /// Offers a single option naming the variable recorded by the last successful Check, or no
        /// options when no element is set.
        /// </summary>
        public override string[] AutoCorrectionOptions
        {
            get
            {
                if (Element != null)
                {
                    return new[] { string.Format(CultureInfo.InvariantCulture, "Enclose \"{0}\" variable in \"using\" block", _problemVariableName) };
                }
                return new string[0];
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns true at the first variable that opens a tracked resource outside a using and is
        /// never closed afterwards; later variables in the same method are not examined in that
        /// pass.
        /// </summary>
        public override bool Check(IElementInfo element)
        {
            var methodInfo = element as IMethodInfo;
            if (methodInfo != null)
            {
                var projectFile = methodInfo.ProjectFile;
                if (projectFile != null)
                {
                    // Methods in ASP.NET or XAML code-behind files are skipped entirely, based
                    // only on the project file's extension.
                    if (ReservedKeywords.IsAspExtension(Path.GetExtension(projectFile.FullName)))
                    {
                        // ASP.net code behind files are always using the partial method.
                        return false;
                    }

                    if (ReservedKeywords.IsXamlExtension(Path.GetExtension(projectFile.FullName)))
                    {
                        // XAML code behind files are always using the partial method.
                        return false;
                    }
                }

                var method = CodeElementFactory.GetMethod(methodInfo);

                // examine each variable
                var routine = method as IRoutine;
                if (routine != null)
                {
                    var variables = routine.Variables;

                    int variablesCount = variables.Count;
                    for (int i = 0; i < variablesCount; i++)
                    {
                        var variable = variables[i];

                        IStatement variableStatement = null;
                        string typeName = string.Empty;

                        // Variables without an initializer are never flagged. The constructor
                        // check runs first, and the factory-method check runs only when it found
                        // nothing, so each variable is classified at most once.
                        if (variable.InitExpression != null)
                        {
                            CheckIfInstantiated(methodInfo, variable, ref variableStatement, ref typeName);
                            if (variableStatement == null)
                            {
                                CheckIfFactoryMethod(methodInfo, variable, ref variableStatement, ref typeName);
                            }
                        }

                        // A declaration that is itself a using statement, or that sits directly
                        // inside a using block, counts as closed. The parent is cast to IBlock, so
                        // a parent of another kind throws InvalidCastException here.
                        if (variableStatement != null && variableStatement.StatementType != StatementType.Using)
                        {
                            if (variableStatement.Parent == null || ((IBlock) variableStatement.Parent).StatementType != StatementType.Using)
                            {
                                // The scan starts just after the declaration in its own statement
                                // list. For example, a declaration at index 2 of its parent block
                                // is scanned from index 3. Without a parent, the whole method body
                                // is scanned from index 0.
                                int startingIndex = 0;
                                var statementList = method.Block.Statements;
                                if (variableStatement.Parent != null)
                                {
                                    statementList = variableStatement.Parent.Statements;
                                    startingIndex = statementList.IndexOf(variableStatement) + 1;
                                }

                                var variableContent = variable as IClassContent;
                                int startedFromIndex = startingIndex;

                                if (variableContent != null)
                                {
                                    // Check if collection was used, assume user knows
                                    // what he is doing so no correction.
                                    // This is for example filling the resources resx file with CopyResource method.
                                    if (AssumeThirdPartyMethodsCouldStoreResourceReferences && FindCollectionUsed(
                                        variableContent.Name,
                                        statementList,
                                        startingIndex,
                                        methodInfo.CaseSensitive))
                                    {
                                        continue;
                                    }

                                    // Only statements after the declaration in the same list are
                                    // searched, together with everything nested inside them. A
                                    // Close call placed in an enclosing block outside that list is
                                    // not found.
                                    var closed = FindClosed(variableContent.Name, statementList, startedFromIndex, methodInfo.CaseSensitive);
                                    if (!closed)
                                    {
                                        // These fields carry the result to Correct,
                                        // ViolationDescription, CorrectDescription and
                                        // AutoCorrectionOptions.
                                        _problemVariableName = variableContent.Name;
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

        /// <summary>
        /// Rebuilds the flagged statement from the stored statement info and wraps it in a using
        /// block, then shows the method. It returns false when Check stored nothing or the
        /// statement cannot be resolved, and it throws CirCorrectException on a null element.
        /// </summary>
        private bool Correct_0(IElementInfo elementInfo, string closeMethodName)
        {
            if (elementInfo == null)
            {
                throw new CirCorrectException("Internal error - The element not specified.");
            }

            var methodInfo = elementInfo as IMethodInfo;
            if (methodInfo != null && _statementInfo != null)
            {
                var statement = CodeElementFactory.GetStatement(_statementInfo);
                if (statement != null)
                {
                    RuleUtilities.WrapInUsing(statement);
                    SetDisplayedElement(methodInfo);
                    return true;
                }
            }
            return false;
        }

        #endregion

        #region Constructors

        public AlwaysCloseStandardIOStreams()
        {
            Title = TITLE;
            Severity = SEVERITY;
            Targets = AvailableTargets;
            Scopes = SCOPES;
        }

        #endregion

        public override string ID
        {
            get { return "US00029"; }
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
                        return GetUsageRulesViolationDescription(method.DisplayName, _problemVariableName);
                }
                return string.Empty;
            }
        }

        public override string CorrectDescription
        {
            get
            {
                if (Element != null)
                    return GetUsageRulesFixDescription(_problemVariableName);

                return string.Empty;
            }
        }

#endregion

#region Methods

        /// <summary>
        /// Options 0 and 1 both perform the same using-block wrap and pass the matching
        /// _closeMethods entry. Any other index returns false.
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

                default:
                    return false;
            }
        }

        /// <summary>
        /// Builds a close call from the stored variable name. For example, reader and Close give
        /// "reader.Close()", and C# projects also get a trailing ";".
        /// </summary>
        private string GetCodeToInsert(ProjectInfoLanguage language, string closeMethod)
        {
            var result = _problemVariableName + "." + closeMethod + "()";
            if (language == ProjectInfoLanguage.CSharp)
                result += ";";

            return result;
        }

        /// <summary>
        /// Linear scan that returns the index of the first entry matching under CompareStrings, or
        /// -1 when nothing matches.
        /// </summary>
        private int FindInArray(string[] array, string value, bool caseSensetive)
        {
            int arrayLength = array.Length;
            for (int i = 0; i < arrayLength; i++)
            {
                if (CompareStrings(array[i], value, caseSensetive))
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// Lengths must be equal, and then string.Compare ignores case when caseSensetive is false.
        /// For example, "close" and "Close" match only when the comparison is case-insensitive.
        /// </summary>
        private bool CompareStrings(string left, string right, bool caseSensetive)
        {
            if (left.Length == right.Length && string.Compare(left, right, !caseSensetive) == 0)
                return true;

            return false;
        }

        /// <summary>
        /// Evaluates the first creation expression in the initializer to a type and accepts it only
        /// if its fully qualified name is in _streamClasses. On a match it writes the declaring
        /// statement through the ref parameters. Evaluation exceptions are logged and swallowed,
        /// leaving the ref values untouched.
        /// </summary>
        private void CheckIfInstantiated(IMethodInfo methodInfo, IVariable variable, ref IStatement variableStatement, ref string typeName)
        {
            var newExpression = variable.InitExpression.FindByType(ExpressionType.Creation);
            if (newExpression != null && newExpression.Identifiers != null &&
                newExpression.Identifiers.Count > 0)
            {
                try
                {
                    ExpressionEvaluatorProxy.Evaluate(newExpression, methodInfo.CaseSensitive);
                    var type = newExpression.Value as IType;
                    if (type != null)
                    {
                        int typesAccepted = FindInArray(_streamClasses, type.FullyQualifiedName, methodInfo.CaseSensitive);
                        if (typesAccepted != -1)
                        {
                            // The variable is assumed to be an ILocalVariable here, and any other
                            // kind throws InvalidCastException.
                            variableStatement = ((ILocalVariable)variable).Statement;
                            typeName = type.FullyQualifiedName;
                        }
                    }
                }
                catch (Exception ex)
                {
                    UnhandledExceptionManager.LogExceptionHandler(ex);
                }
            }
        }

        // For example File.Open() or File.Create()
        private void CheckIfFactoryMethod(IMethodInfo methodInfo, IVariable variable, ref IStatement variableStatement, ref string typeName)
        {
            // Matches initializers such as File.OpenRead(path): a method expression with no
            // identifiers of its own, a member access whose single identifier is in
            // _factoryMethods, and a simple name that evaluates to File or FileInfo. As in
            // CheckIfInstantiated, evaluation failures are logged and ignored.
            var methodExpression = variable.InitExpression.FindByType(ExpressionType.Method);
            if (methodExpression != null && methodExpression.Identifiers != null &&
                methodExpression.Identifiers.Count == 0)
            {
                var memberAccessExpression = methodExpression.FindByType(ExpressionType.MemberAccess);
                if (memberAccessExpression != null && memberAccessExpression.Identifiers != null &&
                    memberAccessExpression.Identifiers.Count == 1 &&
                    FindInArray(_factoryMethods, memberAccessExpression.Identifiers[0].Name, methodInfo.CaseSensitive) != -1)
                {
                    var variableTypeExpression = methodExpression.FindByType(ExpressionType.SimpleName);
                    if (variableTypeExpression != null)
                    {
                        try
                        {
                            ExpressionEvaluatorProxy.Evaluate(variableTypeExpression, methodInfo.CaseSensitive);

                            var type = variableTypeExpression.Value as IType;
                            if (type != null && FindInArray(_factoryClasses, type.FullyQualifiedName, methodInfo.CaseSensitive) != -1)
                            {
                                // If there is a parent method expression that is used as an argument of another method
                                // assume the user knows what he is doing.
                                var parentMethodArgumentExpression =
                                    GetArgumentExpressionFromParent(
                                        methodExpression.Parent as
                                        IExpression);
                                // Having an AnonymousArgument ancestor above the call leaves the
                                // variable unflagged.
                                if (parentMethodArgumentExpression != null)
                                {
                                    return;
                                }

                                variableStatement = ((ILocalVariable)variable).Statement;
                                typeName = type.FullyQualifiedName;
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

        /// <summary>
        /// Returns true when some statement from index onward, or any statement nested in one,
        /// calls a method named in _addMethodNames and passes the variable as a bare simple-name
        /// argument. Nested statement lists are searched from their start.
        /// </summary>
        private bool FindCollectionUsed(string variableName, StatementCollection statements, int index, bool caseSensitive)
        {
            if (statements != null)
            {
                int statementCount = statements.Count;
                for (int i = index; i < statementCount; i++)
                {
                    var statement = statements[i];

                    int expressionCount = statement.Expressions.Count;
                    for (int j = 0; j < expressionCount; j++)
                    {
                        var expression = statement.Expressions[j];
                        var methodExpression = expression.FindByType(ExpressionType.Method);
                        if (methodExpression != null)
                        {
                            // find the method call expression
                            var memberAccessExpression = methodExpression.FindByType(ExpressionType.MemberAccess);
                            var variableTypeExpression = methodExpression.FindByType(ExpressionType.SimpleName);
                            // The call must have exactly two inner expressions. The second is
                            // treated as the argument list, whose entries are compared one by one
                            // against the variable name.
                            if (memberAccessExpression != null && variableTypeExpression != null &&
                                memberAccessExpression.Identifiers != null && memberAccessExpression.Identifiers.Count == 1 &&
                                methodExpression.InnerExpressions.Count == 2 &&
                                FindInArray(_addMethodNames, memberAccessExpression.Identifiers[0].Name, caseSensitive) != -1)
                            {
                                var argumentExpression = methodExpression.InnerExpressions[1];
                                int argumentCount = argumentExpression.InnerExpressions.Count;
                                for (int k = 0; k < argumentCount; k++)
                                {
                                    var innerExpression = argumentExpression.InnerExpressions[k].FindByType(ExpressionType.SimpleName);
                                    if (innerExpression != null && innerExpression.Identifiers != null && innerExpression.Identifiers.Count == 1)
                                    {
                                        var variableExpressionName = innerExpression.Identifiers[0].Name;
                                        if (CompareStrings(variableName, variableExpressionName, caseSensitive))
                                            return true;
                                    }
                                }
                            }
                        }
                    }

                    if (FindCollectionUsed(variableName, statement.Statements, 0, caseSensitive))
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns true when a statement from openedIndex onward, or a statement nested in one,
        /// calls Close or Dispose whose single simple-name identifier is the variable. For example,
        /// stream.Dispose() matches the variable stream.
        /// </summary>
        private bool FindClosed(string variableName, StatementCollection statements, int openedIndex, bool caseSensitive)
        {
            if (statements != null)
            {
                int statementCount = statements.Count;
                for (int i = openedIndex; i < statementCount; i++)
                {
                    var statement = statements[i];

                    int expressionsCount = statement.Expressions.Count;
                    for (int j = 0; j < expressionsCount; j++)
                    {
                        var expression = statement.Expressions[j];
                        var methodExpression = expression.FindByType(ExpressionType.Method);
                        if (methodExpression != null)
                        {
                            // find the method call expression
                            var memberAccessExpression = methodExpression.FindByType(ExpressionType.MemberAccess);
                            var variableTypeExpression = methodExpression.FindByType(ExpressionType.SimpleName);
                            if (memberAccessExpression != null && variableTypeExpression != null &&
                                memberAccessExpression.Identifiers != null && memberAccessExpression.Identifiers.Count == 1 &&
                                methodExpression.InnerExpressions.Count == 2 &&
                                variableTypeExpression.Identifiers != null && variableTypeExpression.Identifiers.Count == 1 &&
                                CompareStrings(variableName, variableTypeExpression.Identifiers[0].Name, caseSensitive) &&
                                FindInArray(_closeMethods, memberAccessExpression.Identifiers[0].Name, caseSensitive) != -1)
                            {
                                return true;
                            }
                        }
                    }

                    // Nested statement lists, such as the bodies of if or loop statements, are
                    // searched from index 0 because the whole nested block follows the
                    // declaration.
                    if (FindClosed(variableName, statement.Statements, 0, caseSensitive))
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Walks up the Parent chain to the nearest AnonymousArgument expression. It returns null
        /// when the chain ends first or a parent is not an IExpression.
        /// </summary>
        private static IExpression GetArgumentExpressionFromParent(IExpression parentExpression)
        {
            var currentParentExpression = parentExpression;
            while (currentParentExpression != null &&
                   currentParentExpression.ExpressionType != ExpressionType.AnonymousArgument)
            {
                currentParentExpression = currentParentExpression.Parent as IExpression;
            }

            return currentParentExpression;
        }

#endregion

#region Static data

        /// <summary>
        /// Matched against the evaluated type's fully qualified name, so a derived or aliased type
        /// that is not listed is not tracked.
        /// </summary>
        private static readonly string[] _streamClasses = new[] {
            "System.CodeDom.Compiler.IndentedTextWriter",
            "System.IO.BinaryReader",
            "System.IO.BinaryWriter",
            "System.IO.BufferedStream",
            "System.IO.StreamReader",
            "System.IO.StreamWriter",
            "System.Resources.ResourceReader",
            "System.Resources.ResourceSet",
            "System.Resources.ResourceWriter",
            "System.Resources.ResXResourceReader",
            "System.Resources.ResXResourceWriter",
            "System.Xml.XmlTextReader",
            "System.Xml.XmlTextWriter",
            "System.Xml.XmlValidatingReader",
            "System.Security.Cryptography.CryptoStream" };

        private static readonly string[] _factoryClasses = new[] {
            "System.IO.File",
            "System.IO.FileInfo" };

        /// <summary>
        /// Method names are compared on their own, without the receiver; the receiver type is
        /// checked separately against _factoryClasses.
        /// </summary>
        private static readonly string[] _factoryMethods = new[] {
            "Create",
            "Open",
            "OpenRead",
            "OpenWrite",
            "OpenText" };

        /// <summary>
        /// Correct indexes this array by the correction option index, so its order lines up with
        /// option numbers 0 and 1.
        /// </summary>
        private static readonly string[] _closeMethods = new[] {
            "Close",
            "Dispose" };

        /// <summary>
        /// Calls with these names on any receiver count as storing the variable when the
        /// configurable exemption is on.
        /// </summary>
        private static readonly string[] _addMethodNames = new[] {
            "Add",
            "Insert",
            "Enqueue",
            "Push" };

        #endregion


        #region Fields

        /// <summary>
        /// Set by Check together with _problemVariableName and read by Correct_0. Without a
        /// successful Check it stays null and no correction is applied.
        /// </summary>
        private IStatementInfo _statementInfo;
        private string _problemVariableName;
        private bool _assumeThirdPartyMethodsCouldStoreResourceReferences;

        #endregion
    }
}
