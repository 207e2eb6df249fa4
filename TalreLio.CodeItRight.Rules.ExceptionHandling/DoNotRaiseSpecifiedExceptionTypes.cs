/*
 * Flags throw statements whose newly created exception type is in a configurable list of names
 * separated by commas or semicolons, and offers to rewrite the thrown type. Check resolves the
 * analyzed element to a statement. For a throw inside a method, it rebuilds the shared lookup
 * tables from Exceptions and then searches the statement's expressions depth first for a creation
 * expression whose resolved type is listed; the hit is recorded in _exceptionType and Element.
 * Correction options are the type names the user has entered plus a final entry that opens a
 * rename dialog. Correct_0 re-finds the throw and replaces it with C# or Visual Basic code for the
 * new type, reusing the original arguments when a constructor with the same count exists.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;

using TalreLio.Core.ExceptionHandling;

using TalreLio.CodeObjectModel.Reflection;

using TalreLio.CodeItRight.Sdk;
using TalreLio.CodeItRight.Sdk.Core;
using TalreLio.CodeItRight.Sdk.Core.Exceptions;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Core.Utils;
using TalreLio.CodeItRight.Sdk.Rules;
using TalreLio.CodeItRight.Sdk.Utils;
using CategoryAttribute = TalreLio.CodeItRight.Sdk.Core.Rules.CategoryAttribute;

namespace TalreLio.CodeItRight.Rules.ExceptionHandling
{
    /// <summary>
    /// Statement-level rule. ExceptionCategory only picks which of two description templates is
    /// used; Exceptions alone decides which types are reported.
    /// </summary>
    [Serializable()]
    [FxCopMapping("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes")]
    [Category("TalreLio.ExceptionHandling;TalreLio.Usage")]
    [ModificationDate("10/22/2010")]
    public class DoNotRaiseSpecifiedExceptionTypes : TalreLioExceptionHandlingRuleBase
    {
        /// <summary>
        /// Replacement type names entered through the rename dialog. Option i of
        /// AutoCorrectionOptions is built from entry i, and SetUserOptions can swap in a collection
        /// held by the caller.
        /// </summary>
        private StringCollection _userCorrectOptions = new StringCollection();
        /// <summary>
        /// Fully qualified name of the type matched by the latest search, set as a side effect of
        /// SearchForRaiseExceptionInExpression and read by the description and the rename dialog.
        /// </summary>
        private string _exceptionType;
        private ExceptionCategory _exceptionCategory;
        /// <summary>
        /// Raw configured list; for example "System.Exception, System.SystemException;X" yields
        /// three trimmed names once PopulateExceptionList splits it.
        /// </summary>
        private string _exceptions;

        private const string TITLE = "Do not raise specified exception types";
        private const SeverityLevel SEVERITY = SeverityLevel.Warning;
        /// <summary>
        /// Formatted with each user type name, so "MyError" yields the text Change type of the
        /// exception to the type "MyError".
        /// </summary>
        private const string CorrectOptionPattern = "Change type of the exception to the type \"{0}\"";
        /// <summary>
        /// Always appended as the final option; selecting it means no concrete type is chosen yet,
        /// so the dialog must supply one.
        /// </summary>
        private const string CorrectOptionLastMessage = "Change type of the exception to the specified type...";
        private const RuleScopes SCOPES = RuleScopes.StatementRule;
        private const RuleTargets AVAILABLE_TARGETS = RuleTargets.Statement;

        /// <summary>
        /// Case-sensitive and case-insensitive lookups of the configured names. Both are static, so
        /// every instance of the rule shares them and overwrites them in PopulateExceptionList.
        /// </summary>
        private static readonly Hashtable _exceptionHash = new Hashtable();
        private static readonly Hashtable _exceptionHashInsensitive = new CaseInsensitiveDictionary();

        [ConfigurableProperty]
        [Description("The category of the exception to check")]
        public ExceptionCategory ExceptionCategory
        {
            get
            {
                return _exceptionCategory;
            }
            set
            {
                _exceptionCategory = value;
            }
        }

        [ConfigurableProperty]
        [Description("A comma-separated list of the exception types")]
        public string Exceptions
        {
            get
            {
                return _exceptions;
            }
            set
            {
                _exceptions = value;
            }
        }

        public DoNotRaiseSpecifiedExceptionTypes()
        {
            Title = TITLE;
            Severity = SEVERITY;
            // Targets is read from the overridable AvailableTargets property rather than from the
            // constant, so an override in a subclass takes effect here.
            Targets = AvailableTargets;
            Scopes = SCOPES;
        }

        public override string ID
        {
            get
            {
                return "EX00003";
            }
        }

        public override RuleTargets AvailableTargets
        {
            get
            {
                return AVAILABLE_TARGETS;
            }
        }

        public override bool SkipOnCheckAll
        {
            get
            {
                // With one user option the array is [type, last message]: index 1 equals Length -
                // 1 and the rule is skipped, while index 0 falls through to the base value. An
                // empty array, which occurs when Element is not a statement, also skips.
                string[] autoCorrectionOptions = AutoCorrectionOptions;
                // Currently this condition may be satisfied only from ShowRenameExceptionTypeDialog,
                // we always skip the last correction option in this case
                if ((autoCorrectionOptions.Length == 0) // No correction options
                    || (SelectedCorrectionIndex == autoCorrectionOptions.Length - 1)) // Incomplete correction option, not changed in the rename dialog so far
                {
                    return true;
                }
                return base.SkipOnCheckAll;
            }
        }

        public override bool CanCorrect
        {
            // When Element is set and the selected option is the open-ended last one, or there are
            // no options, the rename dialog is shown first. Cancelling leaves _canCorrect
            // unchanged; accepting may add the entered name as a new user option before value is
            // stored.
            set
            {
                if (base.Element != null)
                {
                    string[] autoCorrectionOptions = AutoCorrectionOptions;
                    // Currently this condition may be satisfied only from ShowRenameExceptionTypeDialog,
                    // we always enable CanCorrect in this dialog
                    if ((autoCorrectionOptions.Length == 0) // No correction options
                        || (SelectedCorrectionIndex == autoCorrectionOptions.Length - 1)) // Incomplete correction option, not changed in the rename dialog so far
                    {
                        if (!ShowDialog(-1))
                        {
                            return;
                        }
                        _canCorrect = value;
                    }
                    else
                    {
                        _canCorrect = value;
                    }
                }
                else
                {
                    _canCorrect = value;
                }
            }
            get
            {
                // Reports false while the last, incomplete option is selected, so nothing is
                // corrected without a concrete type. With no options at all, the stored flag is
                // returned as is.
                string[] autoCorrectionOptions = AutoCorrectionOptions;
                // Currently this condition may be satisfied only from ShowRenameExceptionTypeDialog,
                // we always disable CanCorrect in this dialog
                if (autoCorrectionOptions.Length == 0) // No correction options
                {
                    return _canCorrect;
                }
                else if (SelectedCorrectionIndex == autoCorrectionOptions.Length - 1) // Incomplete correction option, not changed in the rename dialog so far
                {
                    return false;
                }
                else
                {
                    return _canCorrect;
                }
            }
        }

        public override string ViolationDescription
        {
            get
            {
                IStatementInfo statementInfo = Element as IStatementInfo;
                if (statementInfo != null)
                {
                    IMemberInfo memberInfo = statementInfo.Member;
                    if (memberInfo != null)
                    {
                        // General passes template 0 and Reserved passes template 1 to the base
                        // helper, together with the member's display name and the matched type.
                        // Any other category, a non-statement Element or a statement without a
                        // member yields an empty string.
                        switch (_exceptionCategory)
                        {
                            case ExceptionCategory.General:
                                return GetExceptionHandlingRulesViolationDescription(0, memberInfo.DisplayName, _exceptionType);
                            case ExceptionCategory.Reserved:
                                return GetExceptionHandlingRulesViolationDescription(1, memberInfo.DisplayName, _exceptionType);
                        }
                    }
                }
                return String.Empty;
            }
        }

        public override string CorrectDescription
        {
            get
            {
                // The fix text comes from one base helper for every violation; the statement check
                // only gates whether any text is returned.
                IStatementInfo statementInfo = Element as IStatementInfo;
                if (statementInfo != null)
                {
                    return GetExceptionHandlingRulesFixDescription();
                }
                return String.Empty;
            }
        }

        public override string[] AutoCorrectionOptions
        {
            get
            {
                IStatementInfo statementInfo = Element as IStatementInfo;
                if (statementInfo != null)
                {
                    // For user options ["A", "B"] this returns three strings: the pattern for A,
                    // the pattern for B, then CorrectOptionLastMessage. User option i therefore
                    // always sits at index i, and the last index is the dialog entry.
                    int userOptionsCount = _userCorrectOptions.Count;
                    if (userOptionsCount > 0)
                    {
                        string[] options = new string[userOptionsCount + 1];
                        for (int i = 0; i < userOptionsCount; i++)
                        {
                            options[i] = String.Format(CultureInfo.CurrentCulture, CorrectOptionPattern, _userCorrectOptions[i]);
                        }
                        options[options.Length - 1] = CorrectOptionLastMessage;
                        return options;
                    }
                    else
                    {
                        return new string[] { CorrectOptionLastMessage };
                    }
                }
                // No statement element means no options at all, which SkipOnCheckAll and
                // CanCorrect treat as their special case.
                return new string[0];
            }
        }

        public override bool Check(IElementInfo element)
        {
            // Accepts either a statement element that wraps its statement or a statement info that
            // is resolved through the factory; any other element kind never matches.
            IStatement statement = null;

            IStatementElementInfo statementElementInfo = element as IStatementElementInfo;
            if (statementElementInfo != null)
            {
                statement = statementElementInfo.Statement;
            }
            else
            {
                IStatementInfo statementInfo = element as IStatementInfo;
                if (statementInfo != null)
                {
                    statement = CodeElementFactory.GetStatement(statementInfo);
                }
            }

            if (statement != null)
            {
                if (statement.StatementType == StatementType.Throw)
                {
                    // Only throws whose member is an IMethod are searched; throws in members of
                    // any other kind are not reported.
                    IMethod method = statement.Member as IMethod;
                    if (method != null)
                    {
                        // The tables are rebuilt from this instance's list before each search
                        // because they are static and another configured instance may have filled
                        // them.
                        PopulateExceptionList();

                        // Without a project file or project, the search falls back to the
                        // case-insensitive table.
                        bool isCaseSensitive = false;
                        if (method.ProjectFile != null && method.ProjectFile.Project != null)
                        {
                            isCaseSensitive = method.ProjectFile.Project.CaseSensitive;
                        }

                        // We must to find raise exception expression
                        IExpression raiseExceptionExpression = SearchForRaiseExceptionInExpressions(statement.Member, statement.Expressions, isCaseSensitive);
                        if (raiseExceptionExpression != null)
                        {
                            // Setting the var Element to the found element
                            Element = CodeElementInfoFactory.GetStatementInfo(statement);
                            // This check is here to ensure that we are using the correct IStatementInfo
                            IStatement m = null;
                            try
                            {
                                m = CodeElementFactory.GetStatement((IStatementInfo)Element);
                            }
                            catch (Exception)
                            {
                            }
                            if (m == null || m != statement)
                            {
                                return false;
                            }
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        public override void DefaultCorrectionOptionIndex_Changed(object sender, EventArgs agrs)
        {
            // Choosing the last option opens the dialog to add a new type (index -1). Choosing any
            // other option while user options exist opens it to edit that entry in place. With no
            // user options the only option is the last one, so the first branch applies.
            string[] autoCorrectionOptions = AutoCorrectionOptions;
            int autoCorrectionOptionsCount = autoCorrectionOptions.Length;
            int index = -1;
            bool showDialog = false;

            if (SelectedCorrectionIndex == autoCorrectionOptionsCount - 1)
            {
                showDialog = true;
            }
            else if (_userCorrectOptions != null && _userCorrectOptions.Count > 0)
            {
                index = SelectedCorrectionIndex;
                showDialog = true;
            }

            if (showDialog)
            {
                ShowDialog(index);
            }
        }

        public override bool Correct(int correctionOptionIndex)
        {
            // An index below the user option count applies that type directly. The index equal to
            // the count is the dialog option: it is selected temporarily so that the CanCorrect
            // setter opens the dialog. For example, with count 2 and index 2, adding "C" raises
            // the count to 3, so 2 + 1 equals the count and "C" is applied. The previous selection
            // is restored in finally, even if correction throws.
            base.Correct(correctionOptionIndex);

            if (correctionOptionIndex < _userCorrectOptions.Count)
            {
                return Correct_0(_userCorrectOptions[correctionOptionIndex]);
            }
            else if (correctionOptionIndex == _userCorrectOptions.Count)
            {
                int selectedCorrectionIndex = SelectedCorrectionIndex;
                SelectedCorrectionIndex = correctionOptionIndex;

                try
                {
                    CanCorrect = true;
                    if (correctionOptionIndex + 1 == _userCorrectOptions.Count)
                    {
                        return Correct_0(_userCorrectOptions[correctionOptionIndex]);
                    }
                }
                finally
                {
                    SelectedCorrectionIndex = selectedCorrectionIndex;
                }
            }
            // A cancelled dialog, an empty name or an index past the last option ends here with
            // false.
            return false;
        }

        /// <summary>
        /// Re-resolves the statement from Element and repeats the search that Check performs, so
        /// the replacement is computed against the current code rather than a cached expression.
        /// </summary>
        private bool Correct_0(string newExceptionType)
        {
            IStatementInfo statementInfo = Element as IStatementInfo;
            if (statementInfo != null)
            {
                IStatement recreateStatement = null;
                try
                {
                    recreateStatement = CodeElementFactory.GetStatement(statementInfo);
                }
                catch (Exception ex)
                {
                    UnhandledExceptionManager.LogExceptionHandler("DoNotRaiseSpecifiedExceptionTypes: ", ex);
                }
                // A statement that can no longer be resolved becomes a correction failure; any
                // exception raised while resolving it is only logged.
                if (recreateStatement == null)
                {
                    throw new CirCorrectException("Internal error - The statement not found.");
                }
                IMethod method = recreateStatement.Member as IMethod;
                if (method != null)
                {
                    PopulateExceptionList();

                    bool isCaseSensitive = false;
                    if (method.ProjectFile != null && method.ProjectFile.Project != null)
                    {
                        isCaseSensitive = method.ProjectFile.Project.CaseSensitive;
                    }

                    // We must to find raise exception expression
                    IExpression raiseExceptionExpression = SearchForRaiseExceptionInExpressions(recreateStatement.Member, recreateStatement.Expressions, isCaseSensitive);
                    if (raiseExceptionExpression != null)
                    {
                        statementInfo = CodeElementInfoFactory.GetStatementInfo(recreateStatement);
                        if (statementInfo != null)
                        {
                            // The method is converted to its info form because both argument
                            // building and code generation take the member info.
                            IMethodInfo methodInfo = CodeElementInfoFactory.GetMethodInfo(method);

                            // Get Arguments Of New Exception Type
                            string arguments = GetArguments(newExceptionType, raiseExceptionExpression, methodInfo, recreateStatement);

                            // Create The Code To Insert
                            string code = GetCodeToInsert(methodInfo, newExceptionType, arguments);

                            // If the project language is neither C# nor Visual Basic, the
                            // generated code is empty, yet it is still passed to ReplaceCodeBlock
                            // and true is returned.
                            statementInfo.ReplaceCodeBlock(code);
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the live field itself, so changes made by the caller are seen by the rule.
        /// </summary>
        public override StringCollection GetUserOptions()
        {
            return _userCorrectOptions;
        }

        /// <summary>
        /// Stores the caller's collection reference rather than a copy, along with the default
        /// option index and the correction flag.
        /// </summary>
        public override void SetUserOptions(StringCollection userOptions, int currentIndex, bool canCorrect)
        {
            _userCorrectOptions = userOptions;
            _defaultCorrectionOptionIndex = currentIndex;
            _canCorrect = canCorrect;
        }

        /// <summary>
        /// Depth-first search: each expression is tested itself, then its inner expressions are
        /// searched before moving on to the next sibling. The first match in that traversal order
        /// is returned.
        /// </summary>
        private IExpression SearchForRaiseExceptionInExpressions(IMember member, ExpressionCollection expressions, bool isCaseSensitive)
        {
            for (int i = 0, expressionCount = expressions.Count; i < expressionCount; i++)
            {
                IExpression possibleRaiseExceptionExpression = expressions[i];
                IExpression raiseExceptionExpression = SearchForRaiseExceptionInExpression(member, possibleRaiseExceptionExpression, isCaseSensitive);
                if (raiseExceptionExpression != null)
                {
                    return raiseExceptionExpression;
                }
                else
                {
                    if (possibleRaiseExceptionExpression.InnerExpressions.Count > 0)
                    {
                        raiseExceptionExpression = SearchForRaiseExceptionInExpressions(member, possibleRaiseExceptionExpression.InnerExpressions, isCaseSensitive);
                        if (raiseExceptionExpression != null)
                        {
                            return raiseExceptionExpression;
                        }
                    }
                }
            }
            return null;
        }

        private IExpression SearchForRaiseExceptionInExpression(IMember member, IExpression expression, bool isCaseSensitive)
        {
            // A match requires a creation expression with at least one identifier whose resolved
            // type is in the configured list.
            if ((expression.ExpressionType == ExpressionType.Creation) && 
                (expression.Identifiers != null) && 
                (expression.Identifiers.Count > 0))
            {
                string exceptionType = ResolveTypeIdentifiers(member, expression);
                if ((exceptionType != null) && (exceptionType.Length > 0) && IsViolatedExceptionType(exceptionType, isCaseSensitive))
                {
                    _exceptionType = exceptionType;
                    return expression;
                }
            }
            return null;
        }

        private string ResolveTypeIdentifiers(IMember member, IExpression expression)
        {
            if (expression.Identifiers != null)
            {
                // Only the last identifier is resolved. Names not ending in "exception" in any
                // case are rejected before resolution, so listed types whose names lack that
                // suffix are never reported; a null name passes this check.
                IIdentifier id = expression.Identifiers.LastItem;
                if (id.Name != null &&
                    !id.Name.ToLower().EndsWith("exception"))
                {
                    return null;
                }    
                IType functionalType = null;
                if (functionalType == null && member != null)
                {
                    functionalType = member.Parent;
                }
                // Resolution uses, as its namespace context, the declaration of the member's
                // parent type that lives in the same file as the expression, looked up by the
                // file's full name.
                if (expression.ProjectFile != null && functionalType.TypeDeclarations != null && functionalType.TypeDeclarations.Count > 0)
                {
                    ITypeDeclaration typeDeclaration = functionalType.TypeDeclarations[expression.ProjectFile.FullName];
                    if (typeDeclaration != null && RefactoringWrapper.ResolveTypeIdentifierWithoutValidation(id, typeDeclaration.NamespaceDeclaration, functionalType as IClassBase, member.Parent))
                    {
                        // The definition is either a single type or a collection of class
                        // candidates; for a collection, the first entry's fully qualified name is
                        // used.
                        IType t = id.Definition as IType;
                        if (t != null)
                        {
                            return t.FullyQualifiedName;
                        }
                        ClassBaseCollection baseClasses = id.Definition as ClassBaseCollection;
                        if (baseClasses != null && baseClasses.Count > 0)
                        {
                            return baseClasses[0].FullyQualifiedName;
                        }
                    }
                }
            }

            return null;
        }

        private void PopulateExceptionList()
        {
            // When Exceptions is null, the tables keep whatever the last populated instance left
            // in them.
            if (_exceptions != null)
            {
                // Cleaning the hashtable if it is necessary
                _exceptionHash.Clear();
                _exceptionHashInsensitive.Clear();

                // Splits on both commas and semicolons and trims each piece, so "A, B;A" stores A
                // and B once each. The case-insensitive table also drops names that differ only in
                // case. A trailing separator stores an empty key, which never matches because
                // IsViolatedExceptionType rejects empty names.
                string[] exceptions = _exceptions.Split(new char[] { ',', ';' });
                if (exceptions != null)
                {
                    for (int i = 0, len = exceptions.Length; i < len; i++)
                    {
                        string exception = exceptions[i].Trim();
                        if (!_exceptionHash.ContainsKey(exception))
                        {
                            _exceptionHash.Add(exception, null);
                        }
                        if (!_exceptionHashInsensitive.ContainsKey(exception))
                        {
                            _exceptionHashInsensitive.Add(exception, null);
                        }
                    }
                }
            }
        }

        private static bool IsViolatedExceptionType(string exceptionType, bool isCaseSensitive)
        {
            // The resolved name is fully qualified, so listed names must be fully qualified as
            // well (for example System.Exception) to match.
            Hashtable exceptionHash = isCaseSensitive ? _exceptionHash : _exceptionHashInsensitive;
            return exceptionHash != null &&
                   exceptionType != null &&
                   exceptionType.Length > 0 &&
                   exceptionHash.ContainsKey(exceptionType);
        }

        /// <summary>
        /// Passing -1 appends the entered name as a new option; any other index overwrites that
        /// user option. Returns true whenever the dialog is accepted, even if the name was left
        /// empty, in which case nothing is stored.
        /// </summary>
        private bool ShowDialog(int index)
        {
            if (Element != null)
            {
                IStatementInfo statementInfo = Element as IStatementInfo;
                if (statementInfo != null)
                {
                    IMemberInfo memberInfo = statementInfo.Member;
                    if (memberInfo != null)
                    {
                        string newExceptionTypeName = String.Empty;
                        if (GuiManagerUtils.ShowRenameExceptionTypeDialog(memberInfo, _exceptionType, ref newExceptionTypeName))
                        {
                            if (newExceptionTypeName != null && newExceptionTypeName.Length > 0)
                            {
                                if (index == -1)
                                {
                                    _userCorrectOptions.Add(newExceptionTypeName);
                                }
                                else
                                {
                                    _userCorrectOptions[index] = newExceptionTypeName;
                                }
                            }
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// For option MyError and arguments "msg", this yields throw new MyError("msg"); in C# and
        /// Throw New MyError("msg") in Visual Basic. Any other language gets an empty string.
        /// </summary>
        private static string GetCodeToInsert(IMemberInfo memberInfo, string option, string arguments)
        {
            IProjectFile projectFile = CodeElementFactory.GetProjectFile(memberInfo.ProjectFile);
            if (projectFile != null && projectFile.Project != null)
            {
                ProjectLanguage language = projectFile.Project.Language;
                if (language.Equals(ProjectLanguage.CSharp))
                {
                    return "throw new " + option + "(" + arguments + "); ";
                }
                else if (language.Equals(ProjectLanguage.VisualBasic))
                {
                    return "Throw New " + option + "(" + arguments + ") ";
                }
            }
            return String.Empty;
        }

        /// <summary>
        /// Reuses the original argument text only when the new type is found, passes the
        /// IsAssignableFrom check against System.Exception, and has a constructor whose parameter
        /// count equals the original argument count. Otherwise the result is empty, which makes the
        /// generated construction parameterless.
        /// </summary>
        private string GetArguments(string newExceptionTypeName, IExpression expression, IMemberInfo memberInfo, IStatement throwStatement)
        {
            if (memberInfo != null)
            {
                // Checks whether a constructor of the new exception type
                // accepts the arguments that will be reused
                IExpression primaryExpression = expression.InnerExpressions[0];
                // The inner expressions of the first inner expression are counted as the original
                // arguments; zero arguments skips the lookup and returns an empty list.
                int expressionsCount = primaryExpression.InnerExpressions.Count;
                if (expressionsCount > 0)
                {
                    ITypeInfo declaringType = memberInfo.Parent;
                    if (declaringType != null)
                    {
                        string fileName = GetFullFileName();
                        // The new type is looked up by name from the declaring type, within the
                        // expression's project when one is known, honoring the member's case
                        // sensitivity.
                        IClassInterface typeByName = RuleUtilities.SearchTypeByName(newExceptionTypeName, declaringType, expression.ProjectFile != null && expression.ProjectFile.Project != null ? expression.ProjectFile.Project.Name : null, fileName, memberInfo.CaseSensitive) as IClassInterface;
                        if (typeByName != null)
                        {
                            ITypeInfo recreateTypeByName = CodeElementInfoFactory.GetTypeInfo(typeByName);
                            if (recreateTypeByName != null && recreateTypeByName.IsAssignableFrom("System.Exception"))
                            {
                                // FindMembers may return either a collection of overloads or a
                                // single method, so both shapes are handled. Only the parameter
                                // count is compared, not the parameter types, and the first
                                // constructor with a matching count decides.
                                object member = MemberHelperProxy.FindMembers(typeByName, "#ctor", memberInfo.CaseSensitive, true);
                                if (member != null)
                                {
                                    MethodCollection methods = member as MethodCollection;
                                    if (methods != null)
                                    {
                                        for (int i = 0, methodsCount = methods.Count; i < methodsCount; i++)
                                        {
                                            IMethod method = methods[i];
                                            if (method != null && method.IsConstructor)
                                            {
                                                if (method.Parameters != null && method.Parameters.Count == expressionsCount)
                                                {
                                                    return GetArgumentListString(primaryExpression);
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        IMethod method = member as IMethod;
                                        if (method != null && method.IsConstructor)
                                        {
                                            if (method.Parameters != null && method.Parameters.Count == expressionsCount)
                                            {
                                                return GetArgumentListString(primaryExpression);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return String.Empty;
        }

        private string GetArgumentListString(IExpression expression)
        {
            // Copies the exact source text of the expression's region, so the reused arguments
            // keep their original spelling and formatting; it is empty when the file or region is
            // missing.
            IProjectFile projectFile = expression.ProjectFile;
            IRegion region = expression.Region;
            if (projectFile != null && region != null)
            {
                return FileUtilityServiceProxy.GetProjectFileRegionContent(projectFile, region);
            }
            return String.Empty;
        }

        /// <summary>
        /// Returns the statement that follows the given one within its parent, or null when the
        /// given statement is the last one, has no parent or cannot be resolved.
        /// </summary>
        private IStatementInfo GetSiblingStatement(IStatementInfo statementInfo)
        {
            if (statementInfo != null)
            {
                IStatement statement = CodeElementFactory.GetStatement(statementInfo);
                if (statement != null)
                {
                    IStatement parent = statement.Parent;
                    if (parent != null)
                    {
                        int statementIndex = parent.Statements.IndexOf(statement);
                        if (statementIndex >= 0 && statementIndex < parent.Statements.Count - 1)
                        {
                            IStatement siblingStatement = parent.Statements[statementIndex + 1];
                            if (siblingStatement != null)
                            {
                                return CodeElementInfoFactory.GetStatementInfo(siblingStatement);
                            }
                        }
                    }
                }
            }
            return null;
        }
    }
}
