using System;
using System.Globalization;
using System.Collections.Specialized;
using TalreLio.CodeItRight.Sdk;
using TalreLio.CodeItRight.Sdk.Core.Exceptions;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Rules;
using TalreLio.CodeItRight.Sdk.Utils;
using TalreLio.Core.ExceptionHandling;
using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.CodeItRight.Rules.ExceptionHandling
{
  #region Get-Fix Rule Related Code
  [Serializable]
  [Category("TalreLio.ExceptionHandling;TalreLio.Design")]
  [ModificationDate("12/16/2009")]
  [FxCopMapping("Microsoft.Design", new string[]
  {
    "CA1031:DoNotCatchGeneralExceptionTypes"
  })]
  public class DoNotHandleNonCLSCompliantExceptions : TalreLioExceptionHandlingRuleBase
  {
    /// <summary>
    /// This is the rule's correct description pattern.
    /// </summary>
    private const string CorrectOptionPattern = "Catch \"{0}\" exception using a parameter catch block";

    /// <summary>
    /// This is the last message in the list of the available corrections.
    /// </summary>
    private const string CorrectOptionLastMessage = "Catch the specific exception using a parameter catch block...";

    #region Rule configurable fields
    /// <summary>
    /// This is the default title of the rule.
    /// </summary>
    private const string TITLE = "Do not handle non-CLS-compliant exceptions";

    /// <summary>
    /// This is the default severity of the rule.
    /// </summary>
    private const SeverityLevel SEVERITY = SeverityLevel.Warning;

    /// <summary>
    /// This is the default scopes that the rule supports.
    /// </summary>
    private const RuleScopes SCOPES =
        RuleScopes.UserGenerated |
        RuleScopes.Designer |
        RuleScopes.Test;

    /// <summary>
    /// This is the default targets that the rule supports.
    /// </summary>
    private const RuleTargets AVAILABLE_TARGETS =
        RuleTargets.Statement;
    #endregion

    /// <summary>
    /// This collection of strings represents the legal exception names 
    /// entered by the user.
    /// </summary>
    private StringCollection _userCorrectOptions = new StringCollection();

    /// <summary>
    /// This constructor creates a new get/fix exception handling rule.
    /// </summary>
    public DoNotHandleNonCLSCompliantExceptions()
    {
      Title = TITLE;
      Severity = SEVERITY;
      Targets = AvailableTargets;
      Scopes = SCOPES;
    }


    /// <summary>
    /// IRuleBase.ID implmentation for the instance of 
    /// DoNotHandleNonCLSCompliantExceptions rule.
    /// </summary>
    public override string ID
    {
      get
      {
        return "EX00002";
      }
    }


    /// <summary>
    /// IRuleBase.AvailableTargets implementation for the instance of 
    /// DoNotHandleNonCLSCompliantExceptions rule.
    /// </summary>
    public override TalreLio.CodeItRight.Sdk.Core.Rules.RuleTargets AvailableTargets
    {
      get { return AVAILABLE_TARGETS; }
    }


    /// <summary>
    /// IRuleBase.SkipOnCheckAll propery implementation for the instance 
    /// of DoNotHandleNonCLSCompliantExceptions rule.
    /// </summary>
    public override bool SkipOnCheckAll
    {
      get
      {
        string[] results = AutoCorrectionOptions;
        int resultsLength = results.Length;
        // The last option is always the "Catch the specific exception..." entry, which has no type
        // name yet, so a check-all pass skips the rule when it is selected or when there are no
        // options at all.
        if (0 == resultsLength || SelectedCorrectionIndex == (resultsLength - 1))
        {
          return true;
        }
        return base.SkipOnCheckAll;
      }
    }


    /// <summary>
    /// IRuleBase.CanCorrect propery implementation for the instance 
    /// of DoNotHandleNonCLSCompliantExceptions rule.
    /// </summary>
    public override bool CanCorrect
    {
      get
      {
        string[] results = AutoCorrectionOptions;
        int resultsLength = results.Length;
        if (0 == resultsLength)
        {
          return _canCorrect;
        }
        // Selecting the last option cannot correct on its own; it only opens the dialog, so
        // correction is refused until a type name has been entered.
        if (SelectedCorrectionIndex == (resultsLength - 1))
        {
          return false;
        }
        return _canCorrect;
      }
      set
      {
        if (Element != null)
        {
          string[] results = AutoCorrectionOptions;
          int resultsLength = results.Length;
          // Turning on correction while the open-ended last option is selected first asks for a
          // type name; if the dialog is cancelled the previous value of _canCorrect is kept.
          if (0 == resultsLength || SelectedCorrectionIndex == (resultsLength - 1))
          {
            if (!ShowDialog(-1))
            {
              return;
            }
            _canCorrect = value;
            return;
          }
          _canCorrect = value;
          return;
        }
        _canCorrect = value;
      }
    }


    /// <summary>
    /// IRuleBase.AutoCorrectionOptions propery implementation for the instance 
    /// of DoNotHandleNonCLSCompliantExceptions rule.
    /// </summary>
    public override string[] AutoCorrectionOptions
    {
      get
      {
        IStatementInfo element = Element as IStatementInfo;
        if (element != null)
        {
          int userOptionsCount = _userCorrectOptions.Count;
          if (userOptionsCount > 0)
          {
            // One slot per remembered type name plus one for the trailing open-ended entry, e.g.
            // two saved names give three options, with the open-ended entry at index 2.
            string[] correctionOptions = new string[userOptionsCount + 1];
            for (int i = 0; i < userOptionsCount; i++)
            {
              correctionOptions[i] = string.Format(
                CultureInfo.CurrentCulture,
                CorrectOptionPattern,
                _userCorrectOptions[i]);
            }
            correctionOptions[(correctionOptions.Length - 1)] = CorrectOptionLastMessage;
            return correctionOptions;
          }
          // With no saved names the only option is the open-ended entry, so index 0 means "ask the
          // user".
          return new string[] { CorrectOptionLastMessage };
        }
        // An empty array means there is no current statement; callers treat a length of zero as
        // "nothing to correct".
        return new string[0];
      }
    }


    /// <summary>
    /// IRuleBase.ViolationDescription property implementation for the instance 
    /// of DoNotHandleNonCLSCompliantExceptions rule.
    /// </summary>
    public override string ViolationDescription
    {
      get
      {
        IStatementInfo element = Element as IStatementInfo;
        if (element != null)
        {
          IMemberInfo memberInfo = element.Member;
          if (memberInfo != null)
          {
            return GetExceptionHandlingRulesViolationDescription(memberInfo.DisplayName);
          }
        }
        return string.Empty;
      }
    }


    /// <summary>
    /// IRuleBase.CorrectDescription property implementation for the instance 
    /// of DoNotHandleNonCLSCompliantExceptions rule.
    /// </summary>
    public override string CorrectDescription
    {
      get
      {
        IStatementInfo element = Element as IStatementInfo;
        if (element != null)
        {
          return GetExceptionHandlingRulesFixDescription();
        }
        return string.Empty;
      }
    }


    /// <summary>
    /// IRuleBase.Check() implementation for the instance of 
    /// DoNotHandleNonCLSCompliantExceptions rule.
    /// </summary>
    /// <param name="element">
    /// element to check
    /// </param>
    /// <returns>
    /// true if the element complies with the rule, false otherwise
    /// </returns>
    public override bool Check(IElementInfo element)
    {
      IStatement statement = null;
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
      if (statement != null && StatementType.Catch == statement.StatementType)
      {
        IMethod routine = statement.Member as IMethod;
        if (routine != null)
        {
          bool isCaseSensitive = false;
          if (routine.ProjectFile != null && routine.ProjectFile.Project != null)
          {
            isCaseSensitive = routine.ProjectFile.Project.CaseSensitive;
          }
          if (IsEmptyCatchStatement(routine, statement, isCaseSensitive))
          {
            // Element is replaced even when the round trip below fails, so later properties
            // describe this statement.
            Element = CodeElementInfoFactory.GetStatementInfo(statement);
            IStatement checkStatement = null;
            // The statement info must map back to the very same statement object; if the lookup
            // throws or returns another object, the element is not reported.
            try
            {
              checkStatement = CodeElementFactory.GetStatement((IStatementInfo)Element);
            }
            catch (Exception)
            {
            }
            if (checkStatement == null || checkStatement != statement)
            {
              return false;
            }
            return true;
          }
        }
      }
      return false;
    }


    /// <summary>
    /// IRuleBase.Correct method implementation for the instance of 
    /// DoNotHandleNonCLSCompliantExceptions rule.
    /// </summary>
    private bool Correct_0(string newExceptionType)
    {
      IStatementInfo statementInfo = Element as IStatementInfo;
      if (statementInfo != null)
      {
        IStatement statement = null;
        try
        {
          statement = CodeElementFactory.GetStatement(statementInfo);
        }
        catch (Exception ex)
        {
          UnhandledExceptionManager.LogExceptionHandler("DoNotHandleNonCLSCompliantExceptions: ", ex);
        }
        if (statement == null)
        {
          throw new CirCorrectException("Internal error - The statement not found.");
        }
        IMethod routine = statement.Member as IMethod;
        if (routine != null)
        {
          bool isCaseSensitive = false;
          if (routine.ProjectFile != null && routine.ProjectFile.Project != null)
          {
            isCaseSensitive = routine.ProjectFile.Project.CaseSensitive;
          }
          if (IsEmptyCatchStatement(routine, statement, isCaseSensitive))
          {
            if (routine != null && routine.Parent != null && routine.ProjectFile != null)
            {
              IMethodInfo methodInfo = CodeElementInfoFactory.GetMethodInfo(routine);

              string codeToInsert = GetCodeToInsert(methodInfo, newExceptionType);
              IRegion region = statement.Region;
              // The exception clause is inserted right after the "catch" keyword at the start of
              // the statement's region, which assumes the region begins at that keyword.
              methodInfo.InsertCodeBlockAt
                (codeToInsert, region.StartLine, region.StartColumn + "catch".Length);
              return true;
            }
          }
        }
      }
      return false;
    }


    /// <summary>
    /// IRuleBase.Correct method implementation for the instance of 
    /// DoNotHandleNonCLSCompliantExceptions rule.
    /// </summary>
    /// <param name="correctionOptionIndex">
    /// The index of the selected auto-correction option.
    /// </param>
    /// <returns>
    /// true if the corrction option with the provided index is occured successfully, 
    /// false otherwise
    /// </returns>
    public override bool Correct(int correctionOptionIndex)
    {
      base.Correct(correctionOptionIndex);

      // Indexes below the saved-name count map one to one onto saved names.
      if (correctionOptionIndex < _userCorrectOptions.Count)
      {
        return Correct_0(_userCorrectOptions[correctionOptionIndex]);
      }

      // The index equal to the saved-name count is the open-ended entry; setting CanCorrect opens
      // the dialog, which may append one name.
      if (correctionOptionIndex == _userCorrectOptions.Count)
      {
        int oldSelectedIndex = SelectedCorrectionIndex;
        SelectedCorrectionIndex = correctionOptionIndex;
        try
        {
          CanCorrect = true;
          // This holds only when the dialog appended a name, so the new name sits at this index
          // and is applied right away.
          if ((correctionOptionIndex + 1) == _userCorrectOptions.Count)
          {
            return Correct_0(_userCorrectOptions[correctionOptionIndex]);
          }
        }
        finally
        {
          // The selected index is restored even when the dialog is cancelled or the correction
          // throws.
          SelectedCorrectionIndex = oldSelectedIndex;
        }
      }
      return false;
    }


    /// <summary>
    /// IRuleBase.GetUserOptions() implmentation for the instance 
    /// of DoNotHandleNonCLSCompliantExceptions rule.
    /// </summary>
    /// <returns>
    /// the user settings for the rule
    /// </returns>
    public override StringCollection GetUserOptions()
    {
      // The live collection is returned, so changes made by the caller also change the rule's
      // options.
      return _userCorrectOptions;
    }


    /// <summary>
    /// IRuleBase.SetUserOptions() implmentation for the instance 
    /// of DoNotHandleNonCLSCompliantExceptions rule.
    /// </summary>
    /// <param name="userOptions">
    /// A System.Collections.Specialized.StringCollection that contains a 
    /// set of user-settings for the instance of the rule.
    /// </param>
    /// <param name="currentIndex">
    /// Can be included in the provided userOptions string collection.
    /// This index provides the latest seleced correction option index which 
    /// is selected by the user for the instance member.
    /// </param>
    /// <param name="canCorrect">
    /// Can be included in the provided userOptions string collection.
    /// This parameter provides the latest value of the Rule.CanCorrect property 
    /// that is set by the user through the user interface.
    /// </param>
    public override void SetUserOptions(
      StringCollection userOptions,
      int currentIndex,
      bool canCorrect)
    {
      // The collection is stored as given, not copied; a null collection here would make the Count
      // reads below throw.
      _userCorrectOptions = userOptions;
      _defaultCorrectionOptionIndex = currentIndex;
      _canCorrect = canCorrect;
    }


    /// <summary>
    /// Implements the abstract DefaultCorrectionOptionIndex_Changed method from 
    /// the RuleBase class.
    /// </summary>
    public override void DefaultCorrectionOptionIndex_Changed(
      object sender,
      EventArgs agrs)
    {
      string[] results = AutoCorrectionOptions;
      int resultsLength = results.Length;
      int index = -1;
      bool show = false;
      // Choosing the open-ended entry opens the dialog with -1, so the entered name is added to
      // the list.
      if (SelectedCorrectionIndex == (resultsLength - 1))
      {
        show = true;
      }
      else if (_userCorrectOptions != null && _userCorrectOptions.Count > 0)
      {
        index = SelectedCorrectionIndex;
        show = true;
      }
      if (show)
      {
        ShowDialog(index);
      }
    }
    #endregion


    #region Helper Methods
    private bool IsEmptyCatchStatement(IMember member, IStatement statement, bool isCaseSensitive)
    {
      if (member != null && member.ProjectFile != null)
      {
        IRoutine routine = member as IRoutine;
        if (routine != null)
        {
          // A catch that declares a variable is not treated as a catch-all and is never flagged.
          bool isContainVarDeclarStatement = false;
          VariableCollection vars = routine.Variables;
          foreach (IVariable variable in vars)
          {
            if (variable.Statement == statement)
            {
              isContainVarDeclarStatement = true;
              break;
            }
          }
          if (!isContainVarDeclarStatement)
          {
            // A catch that rethrows somewhere in its body, at any nesting depth, is also not
            // flagged.
            if (!ContainsThrowStatementInStatements(statement.Statements))
            {
              return true;
            }
          }
        }
      }
      return false;
    }


    /// <summary>
    /// Shows the dialog that asks the user for an exception type name
    /// </summary>
    /// <param name="index">
    /// Index of the user option to replace, or -1 to add a new one
    /// </param>
    /// <returns>
    /// True if the user confirmed the dialog
    /// </returns>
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
            // The dialog starts with an empty name.
            string newExceptionType = string.Empty;
            if (GuiManagerUtils.ShowRenameExceptionTypeDialog(
                memberInfo,
                string.Empty,
                ref newExceptionType))
            {
              // An empty name leaves the list as it is, yet the dialog still counts as confirmed.
              if (newExceptionType != null && newExceptionType.Length > 0)
              {
                if (index == -1)
                {
                  _userCorrectOptions.Add(newExceptionType);
                }
                else
                {
                  _userCorrectOptions[index] = newExceptionType;
                }
              }
              return true;
            }
          }
        }
      }
      return false;
    }


    private static string GetCodeToInsert(IMemberInfo memberInfo, string option)
    {
      IProjectFile projectFile = CodeElementFactory.GetProjectFile(memberInfo.ProjectFile);
      if (projectFile != null && projectFile.Project != null)
      {
        ProjectLanguage lang = projectFile.Project.Language;
        if (lang.Equals(ProjectLanguage.CSharp))
        {
          // C# takes the type in parentheses after "catch", e.g. "(IOException)", with no variable
          // name.
          return "(" + option + ")";
        }
        if (lang.Equals(ProjectLanguage.VisualBasic))
        {
          // VB needs a variable name, so the inserted text is, e.g., " ex As IOException".
          return " ex As " + option;
        }
      }
      // For any other language nothing is inserted, but Correct_0 still reports success.
      return string.Empty;
    }

    private static bool ContainsThrowStatementInStatements(StatementCollection statements)
    {
      foreach (IStatement childStatement in statements)
      {
        // Only a bare "throw" with no expression counts as a rethrow; throwing a new exception
        // does not stop the catch from being flagged.
        if (childStatement.StatementType == StatementType.Throw
          && childStatement.Expressions != null
          && childStatement.Expressions.Count == 0)
        {
          return true;
        }
        else if (childStatement.Statements.Count > 0
          && ContainsThrowStatementInStatements(childStatement.Statements))
        {
          return true;
        }
      }
      return false;
    }
    #endregion
  }
}
