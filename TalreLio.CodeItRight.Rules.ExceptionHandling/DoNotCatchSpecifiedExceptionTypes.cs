/*
 * Flags catch clauses whose caught type, resolved to a fully qualified name, appears in a
 * configurable list, and offers to change that type. Check narrows the element to a catch
 * statement and rebuilds the lookup tables from Exceptions. It then asks
 * SearchForCatchExceptionVariableInStatement for the catch variable, and that search records the
 * matched name in _exceptionType for the violation text and the rename dialog. Correction options
 * are the stored type names plus one last entry that opens a dialog. Choosing that entry appends
 * the typed name to _userCorrectOptions before Correct_0 changes the variable's type.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Collections;
using System.Globalization;

using TalreLio.CodeObjectModel;
using TalreLio.CodeObjectModel.Reflection;

using TalreLio.CodeItRight.Sdk;
using TalreLio.CodeItRight.Sdk.Core;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Exceptions;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Utils;

using TalreLio.Core.ExceptionHandling;

namespace TalreLio.CodeItRight.Rules.ExceptionHandling
{
    /// <summary>
    /// Rule that reports a catch of any listed exception type and corrects it by renaming the catch
    /// variable's declared type.
    /// </summary>
    [Serializable]
    [FxCopMapping("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
    [TalreLio.CodeItRight.Sdk.Core.Rules.Category("TalreLio.ExceptionHandling;TalreLio.Design")]
    [ModificationDate("08/11/2017")]
    public class DoNotCatchSpecifiedExceptionTypes : TalreLioExceptionHandlingRuleBase
    {
        /// <summary>
        /// Text for one correction option; {0} receives a type name from _userCorrectOptions.
        /// </summary>
        private const string CorrectOptionPattern = "Change type of the exception to the type \"{0}\"";
        /// <summary>
        /// Text of the final option, which is always last in AutoCorrectionOptions and leads to the
        /// rename dialog instead of a fixed type.
        /// </summary>
        private const string CorrectOptionLastMessage = "Change type of the exception to the specified type...";

        private const string TITLE = "Do not catch general exception types";
        private const SeverityLevel SEVERITY = SeverityLevel.Warning;

        /// <summary>
        /// Catch statements are looked for inside every kind of code-bearing member.
        /// </summary>
        private const RuleScopes SCOPES = RuleScopes.Methods | RuleScopes.Properties | 
            RuleScopes.Constructors | RuleScopes.Indexers | RuleScopes.Events | RuleScopes.Destructors;

        private const RuleTargets  AVAILABLE_TARGETS = RuleTargets.Statement;

        /// <summary>
        /// Static, so all instances of this rule share it, and each PopulateExceptionList call
        /// clears and refills it; it is consulted when the project is case-sensitive.
        /// </summary>
        private static readonly Hashtable _exceptionHash = new Hashtable();
        /// <summary>
        /// Same keys as _exceptionHash; IsViolatedExceptionType consults this one when the project
        /// is not case-sensitive.
        /// </summary>
        private static readonly Hashtable _exceptionHashInsensitive = new CaseInsensitiveDictionary();

        /// <summary>
        /// Type names offered as corrections, in option order; index i here matches option i in
        /// AutoCorrectionOptions, and ShowDialog appends to or overwrites entries.
        /// </summary>
        private StringCollection _userCorrectOptions = new StringCollection();

        /// <summary>
        /// Fully qualified name of the caught type found by the last successful search;
        /// ViolationDescription and ShowDialog read it, so it is only meaningful after Check or
        /// Correct_0 found a match.
        /// </summary>
        private string _exceptionType;

        /// <summary>
        /// When true, a catch whose body contains a bare re-throw anywhere in it is not reported.
        /// </summary>
        private bool _checkForRethrow;
        [Description("Check for re-throw the exception")]
        [ConfigurableProperty]
        public bool CheckForRethrow
        {
            get { return _checkForRethrow; }
            set { _checkForRethrow = value; }
        }

        /// <summary>
        /// Raw list such as "System.Exception; System.SystemException", split on commas and
        /// semicolons; while it is null the shared tables keep their previous contents.
        /// </summary>
        private string _exceptions;
        [Description("A comma-separated list of the exception types")]
        [ConfigurableProperty]
        public string Exceptions
        {
            get { return _exceptions; }
            set { _exceptions = value; }
        }

        public DoNotCatchSpecifiedExceptionTypes()
        {
            this.Title = TITLE;
            this.Severity = SEVERITY;
            this.Targets = AvailableTargets;
            this.Scopes = SCOPES;
        }

        public override string ID
        {
            get { return "EX00001"; }
        }

        public override RuleTargets AvailableTargets
        {
            get { return AVAILABLE_TARGETS; }
        }

        public override string ViolationDescription
        {
            get 
            {
                IStatementInfo statementInfo = Element as IStatementInfo;
                if (statementInfo != null)
                {
                    // get member
                    IMemberInfo member = statementInfo.Member;
                    if (member != null)
                    {
                        // Resource placeholders receive the member's display name as {0} and the
                        // caught exception type as {1}.
                        return GetExceptionHandlingRulesViolationDescription(member.DisplayName, this._exceptionType);
                    }
                }

                // Returned when Element is not a statement or has no member.
                return String.Empty; 
            }
        }

        public override string CorrectDescription
        {
            get 
            {
                IStatementInfo statementInfo = Element as IStatementInfo;
                if (statementInfo != null)
                {
                    // Called with no arguments, so the fix resource text is returned without
                    // formatting.
                    return GetExceptionHandlingRulesFixDescription();
                }

                return String.Empty; 
            }
        }

        public override bool SkipOnCheckAll
        {
            get
            {
                // With a statement element there is always at least one option, so count is 0 only
                // when Element is not a statement.
                string[] autoOption = AutoCorrectionOptions;
                int count = autoOption.Length;
                // The last option needs the user to type a name in a dialog, so it is skipped when
                // all violations are corrected at once.
                if (count == 0 || SelectedCorrectionIndex == count - 1)
                {
                    return true;
                }
                return base.SkipOnCheckAll;
            }
        }

        public override bool CanCorrect
        {
            get
            {
                string[] autoOption = AutoCorrectionOptions;
                int count = autoOption.Length;
                if (count == 0)
                {
                    return _canCorrect;
                }
                // Selecting the last option alone cannot correct anything until the dialog has
                // supplied a type.
                if (SelectedCorrectionIndex == count - 1)
                {
                    return false;
                }
                return _canCorrect;
            }
            set
            {
                if (this.Element != null)
                {
                    string[] autoOption = AutoCorrectionOptions;
                    int count = autoOption.Length;
                    // For the dialog case the flag is stored only if the user accepts;
                    // ShowDialog(-1) appends the entered type as a new option, which Correct
                    // relies on.
                    if (count == 0 || SelectedCorrectionIndex == count - 1)
                    {
                        bool valid = ShowDialog(-1);
                        if (valid) _canCorrect = value;
                        return;
                    }
                    _canCorrect = value;
                    return;
                }
                _canCorrect = value;
            }
        }

        public override string[] AutoCorrectionOptions
        {
            get
            {
                IStatementInfo statementInfo = this.Element as IStatementInfo;
                if (statementInfo != null)
                {
                    int optionCount = this._userCorrectOptions.Count;
                    if (optionCount > 0)
                    {
                        // One slot per stored type plus the trailing dialog option; for
                        // ["System.ArgumentException"] this yields two entries, the first
                        // formatted with that name and the second the fixed last text.
                        string[] options = new string[optionCount + 1];
                        for (int i = 0; i < optionCount; i++)
                        {
                            options[i] = string.Format(CultureInfo.CurrentCulture,
                                DoNotCatchSpecifiedExceptionTypes.CorrectOptionPattern, 
                                this._userCorrectOptions[i]);
                        }
                        options[options.Length - 1] = DoNotCatchSpecifiedExceptionTypes.CorrectOptionLastMessage;
                        return options;
                    }
                    else
                    {
                        // With no stored types only the dialog option is offered, at index 0.
                        return new string[] { DoNotCatchSpecifiedExceptionTypes.CorrectOptionLastMessage };
                    }
                }

                // Return an empty array 
                return new string[0];
            }
        }

        public override bool Check(IElementInfo element)
        {
            IStatement statement = null; 
			
            // The element may carry its statement directly or only as statement info that must be
            // resolved through the factory.
            IStatementElementInfo statementElement = element as IStatementElementInfo;
            if (statementElement != null)
            {
                statement = statementElement.Statement;
            }
            else
            {
                IStatementInfo statementInfo = element as IStatementInfo;
                if (statementInfo != null)
                {
                    statement = CodeElementFactory.GetStatement(statementInfo);
                }
            }

            // Only catch clauses inside methods are examined; other statements and members report
            // nothing.
            if (statement != null && statement.StatementType == StatementType.Catch)
            {
                IMethod method = statement.Member as IMethod;
                if (method != null)
                {
                    // populate the exception list
                    this.PopulateExceptionList();

                    // check if it is a case sensitive language
                    ProjectLanguage language = ProjectLanguage.CSharp;
                    bool isCaseSensitive = false;
                    // Without a project the code is treated as case-insensitive C#.
                    if (method.ProjectFile != null && method.ProjectFile.Project != null)
                    {
                        isCaseSensitive = method.ProjectFile.Project.CaseSensitive;
                        language = method.ProjectFile.Project.Language;
                    }

                    // A Visual Basic catch that has expressions, such as a When filter, is not
                    // reported.
                    if (language == ProjectLanguage.VisualBasic && statement.Expressions != null && statement.Expressions.Count > 0)
                    {
                        // This is a Visual Basic catch-statement like:
                        // Try
                        // Catch ex As InvalidOperationException When x = -1
                        // End Try
                        return false;
                    }

                    // Also sets _exceptionType when a listed type is caught; a catch with no
                    // variable tied to this statement is not reported.
                    IVariable local = this.SearchForCatchExceptionVariableInStatement(method, statement, isCaseSensitive);
                    if (local != null)
                    {
                        // Element is what the description, option and correction members read, so
                        // it must point at this catch before the rule reports it.
                        base.Element = CodeElementInfoFactory.GetStatementInfo(statement);

                        // check the element is well-configured
                        IStatement check = null;
                        try
                        {
                            // Correct_0 repeats this lookup and throws if it yields nothing, so
                            // the violation is reported only when the info resolves back to the
                            // very same statement object; a lookup that throws counts as a
                            // mismatch.
                            check = CodeElementFactory.GetStatement((IStatementInfo)base.Element);
                        }
                        catch (Exception)
                        {
                        }
                        if (check == null || check != statement)
                        {
                            return false;
                        }
                        else
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Re-resolves the catch from Element, repeats the search to find the variable and refresh
        /// _exceptionType, then renames the variable's declared type to newExceptionType; returns
        /// false if no listed type is caught any more or the method lacks a parent or project file.
        /// </summary>
        private bool Correct_0(string newExceptionType)
        {
            IStatementInfo statementInfo = this.Element as IStatementInfo;
            if (statementInfo != null)
            {
                // get statement
                IStatement statement = null;
                try
                {
                    statement = CodeElementFactory.GetStatement(statementInfo);
                }
                catch (Exception ex)
                {
                    UnhandledExceptionManager.LogExceptionHandler("DoNotCatchSpecifiedExceptionTypes: ", ex);
                }
                if (statement == null)
                {
                    // A missing statement stops the correction with an exception instead of
                    // returning false.
                    throw new CirCorrectException("Internal error - The statement not found.");
                }

                // get method
                IMethod method = statement.Member as IMethod;
                if (method != null)
                {
                    // populate the exception list
                    this.PopulateExceptionList();

                    // check if it is a case sensitive language
                    bool isCaseSensitive = false;
                    if (method.ProjectFile != null && method.ProjectFile.Project != null)
                    {
                        isCaseSensitive = method.ProjectFile.Project.CaseSensitive;
                    }

                    IVariable local = this.SearchForCatchExceptionVariableInStatement(method, statement, isCaseSensitive);
                    if (local != null)
                    {
                        if (method.Parent != null && method.ProjectFile != null)
                        {
                            string fileName = method.ProjectFile.FullName;
                            // get member
                            IMemberInfo memberInfo = CodeElementInfoFactory.GetMemberInfo(method);

                            // get return type information to the declared type
                            IReturnTypeInfo typeInfo = CodeElementInfoFactory.GetReturnTypeInfo(
                                local.ReturnType,
                                memberInfo.ProjectFile,
                                memberInfo.Parent,
                                memberInfo);

                            // rename using global refactoring
                            typeInfo.Rename(CodeElementInfoFactory.GetVariableInfo(local), newExceptionType);

                            return true;
                        }
                    }
                }
            }

            return false;
        }

        public override bool Correct(int correctionOptionIndex)
        {
            base.Correct(correctionOptionIndex);
            // Indices below the count map directly to stored type names.
            if (correctionOptionIndex < this._userCorrectOptions.Count)
            {
                return this.Correct_0(this._userCorrectOptions[correctionOptionIndex]);
            }
            else if (correctionOptionIndex == this._userCorrectOptions.Count)
            {
                int oldSelectedCorrectionIndex = this.SelectedCorrectionIndex;
                // The CanCorrect setter only opens the dialog when the selected index is the last
                // option, so the selection is moved there first.
                this.SelectedCorrectionIndex = correctionOptionIndex;
                try
                {
                    this.CanCorrect = true;
                    if (correctionOptionIndex + 1 == this._userCorrectOptions.Count) return Correct_0(this._userCorrectOptions[correctionOptionIndex]);
                }
                finally
                {
                    // Restored even if the dialog or the rename throws, so the caller's selection
                    // is unchanged.
                    this.SelectedCorrectionIndex = oldSelectedCorrectionIndex;
                }
            }
            return false;
        }

        public override StringCollection GetUserOptions()
        {
            // The stored collection itself is returned, so additions made by later dialogs are
            // visible through it.
            return _userCorrectOptions;
        }

        public override void SetUserOptions(StringCollection userOptions, int currentIndex, bool canCorrect)
        {
            // The caller's collection is kept by reference and later dialogs modify it in place.
            this._userCorrectOptions = userOptions;
            this._defaultCorrectionOptionIndex = currentIndex;
            this._canCorrect = canCorrect;
        }

        public override void DefaultCorrectionOptionIndex_Changed(object sender, EventArgs agrs)
        {
            string[] selectedAutoCorrectOptions = AutoCorrectionOptions;
            int count = selectedAutoCorrectOptions.Length;
            int index = -1;
            bool valid = false;

            // Selecting the dialog option asks for a new type and appends it; selecting a stored
            // option reopens the dialog to overwrite that entry at the same index.
            if (SelectedCorrectionIndex == count - 1)
            {
                valid = true;
            }
            else if (_userCorrectOptions != null && _userCorrectOptions.Count > 0)
            {
                index = SelectedCorrectionIndex;
                valid = true;
            }

            if (valid)
            {
                ShowDialog(index);
            }
        }

        /// <summary>
        /// Scans the routine's variables for the one declared by this catch statement and resolves
        /// its type in the member's file; returns the first one whose fully qualified type name is
        /// listed, honoring CheckForRethrow, or null.
        /// </summary>
        private IVariable SearchForCatchExceptionVariableInStatement(
            IMember member,
            IStatement statement,
            bool isCaseSensitive)
        {
            if (member != null && member.ProjectFile != null)
            {
                IRoutine routine = member as IRoutine;
                if (routine != null)
                {
                    VariableCollection variables = routine.Variables;
                    int variablesCount = variables.Count;

                    for (int i = 0; i < variablesCount; i++)
                    {
                        IVariable variable = variables[i];

                        if (variable.Statement == statement)
                        {
                            IReturnType returnType = variable.ReturnType;
                            if (returnType != null)
                            {
                                // get current file
                                string fileName = member.ProjectFile.FullName;

                                // try to discover the return type
                                IType check =
                                    returnType.FindType(
                                    member.Parent.TypeDeclarations[fileName],
                                    member,
                                    isCaseSensitive, false,
                                    false);

                                if (check != null)
                                {
                                    // get type and fullName
                                    string fullyQualifiedName = check.FullyQualifiedName;

                                    if (fullyQualifiedName != null &&
                                        fullyQualifiedName.Length > 0 &&
                                        IsViolatedExceptionType(fullyQualifiedName, isCaseSensitive))
                                    {
                                        // A listed type caught in a block that re-throws with a
                                        // bare throw is accepted, because the original exception
                                        // still propagates.
                                        if (this._checkForRethrow)
                                        {
                                            if (!ContainsThrowStatementInStatements(statement.Statements))
                                            {
                                                this._exceptionType = fullyQualifiedName;
                                                return variable;
                                            }
                                        }
                                        else
                                        {
                                            this._exceptionType = fullyQualifiedName;
                                            return variable;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return null;
        }

        private void PopulateExceptionList()
        {
            if (this._exceptions != null)
            {
                // Both tables are rebuilt from scratch so entries removed from Exceptions stop
                // matching.
                _exceptionHash.Clear();
                _exceptionHashInsensitive.Clear();

                string[] elements = this._exceptions.Split(',', ';');
                if (elements != null)
                {
                    int elementsCount = elements.Length;
                    for (int i = 0; i < elementsCount; i++)
                    {
                        // Entries are trimmed; an empty entry such as the one after a trailing
                        // comma is stored as "", which IsViolatedExceptionType never matches
                        // because it rejects empty names.
                        string val = elements[i].Trim();

                        // add to exception type list

                        if (!_exceptionHash.ContainsKey(val))
                        {
                            _exceptionHash.Add(val, null);
                        }

                        if (!_exceptionHashInsensitive.ContainsKey(val))
                        {
                            _exceptionHashInsensitive.Add(val, null);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Exact key lookup of the full name against the table selected by case sensitivity;
        /// "Exception" alone does not match "System.Exception".
        /// </summary>
        private static bool IsViolatedExceptionType(string exceptionType, bool isCaseSensitive)
        {
            Hashtable exceptionHash = isCaseSensitive ? DoNotCatchSpecifiedExceptionTypes._exceptionHash : 
                DoNotCatchSpecifiedExceptionTypes._exceptionHashInsensitive;
            return exceptionHash != null && exceptionType != null && exceptionType.Length > 0 && 
                exceptionHash.ContainsKey(exceptionType);
        }

        /// <summary>
        /// Opens the rename dialog for the recorded type; on acceptance a non-empty name is
        /// appended when index is -1 or replaces the entry at index. Returns true whenever the
        /// dialog is accepted, even with an empty name.
        /// </summary>
        private bool ShowDialog(int index)
        {
            if (this.Element != null)
            {
                IStatementInfo statementInfo = this.Element as IStatementInfo;
                if (statementInfo != null)
                {
                    IMemberInfo member = statementInfo.Member;
                    if (member != null)
                    {
                        string newExceptionType = string.Empty;
                        bool valid = GuiManagerUtils.ShowRenameExceptionTypeDialog(
                            member, this._exceptionType, ref newExceptionType);
                        if (valid)
                        {
                            if (newExceptionType != null && newExceptionType.Length > 0)
                            {
                                if (index == -1)
                                {
                                    this._userCorrectOptions.Add(newExceptionType);
                                }
                                else
                                {
                                    this._userCorrectOptions[index] = newExceptionType;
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
        /// Depth-first search through all nested statements for a throw with no expression.
        /// </summary>
        private static bool ContainsThrowStatementInStatements(StatementCollection statements)
        {
            int count = statements.Count;
            for (int i = 0; i < count; i++)
            {
                IStatement childStatement = statements[i];
                if (childStatement.StatementType == StatementType.Throw &&
                    // checks if the statement is like
                    //     throw;
                    // and not like
                    //     throw new InvalidOperationException("Value of delimiter cannot be empty. Parameter name: delimiter");
                    childStatement.Expressions != null && 
                    childStatement.Expressions.Count == 0)
                {
                    return true;
                }
                else if (childStatement.Statements.Count > 0)
                {
                    if (ContainsThrowStatementInStatements(childStatement.Statements))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

    }
}
