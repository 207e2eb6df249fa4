/*
 * Static helpers that make corrections depend on a current solution analysis. They check whether a
 * rule's element and its source file can still be resolved, ask the user to run analysis when they
 * cannot, and limit how many violations one correction pass may fix. The RequireAnalysis overloads
 * call AskToAnalyze on every failed check, and AskToAnalyze runs the analyze command through
 * ExecuteAnalyzeCommandAndRelease only if the user agrees. Commands and services are fetched from
 * ServiceManager.Services on each call, so no state is kept between calls.
 */
using System;
using System.IO;
using Infragistics.Win.UltraWinGrid;
using TalreLio.CodeItRight.Sdk.Core.Collections;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Services;
using TalreLio.Core.Services;
namespace Singletons
{
  using DialogResult = System.Windows.Forms.DialogResult;
  using MessageBoxIcon = System.Windows.Forms.MessageBoxIcon;
  using IProjectFile = TalreLio.CodeObjectModel.Reflection.IProjectFile;
  using IProjectService = TalreLio.CodeObjectModel.Reflection.IProjectService;
  using IMessageService = TalreLio.CodeObjectModel.Reflection.IMessageService;
  using IPropertyService = TalreLio.CodeObjectModel.Reflection.IPropertyService;
  sealed class CorrectionHelper
  {
    /// <summary>
    /// The private constructor means the class is used only through its static members.
    /// </summary>
    CorrectionHelper()
    {
    }

    public static void ExecuteAnalyzeCommand()
    {
      UInt32 commandId = 8738;
      CommandHostService commandHost = (CommandHostService)ServiceManager.Services.GetService(typeof(CommandHostService));
      if (commandHost.Contains(commandId))
      {
        CommandStatusHandler command = commandHost.GetItem(commandId);
        // The command runs only when bit value 2 of its status is set, and this method does not
        // dispose the command object.
        if (((Int32)command.GetStatus() & EnabledFlag) == EnabledFlag)
        {
          command.Execute(IntPtr.Zero, IntPtr.Zero);
        }
      }
    }

    public static void ExecuteAnalyzeCommandAndRelease()
    {
      UInt32 commandId = 8707;
      CommandHostService commandHost = (CommandHostService)ServiceManager.Services.GetService(typeof(CommandHostService));
      if (commandHost.Contains(commandId))
      {
        CommandStatusHandler command = commandHost.GetItem(commandId);
        // The finally block disposes the command whether it was disabled, ran, or threw from
        // Execute.
        try
        {
          if (((Int32)command.GetStatus() & EnabledFlag) == EnabledFlag)
          {
            command.Execute(IntPtr.Zero, IntPtr.Zero);
          }
        }
        finally
        {
          if (command != null)
          {
            command.Dispose();
          }
        }
      }
    }

    /// <summary>
    /// Returns true only after the user has been asked, which happens when the analyzer service
    /// exists and reports no content; a missing analyzer means no analysis is required.
    /// </summary>
    public static Boolean RequireAnalysis()
    {
      SolutionAnalyzer analyzer = (SolutionAnalyzer)ServiceManager.Services.GetService(typeof(SolutionAnalyzer));
      if (analyzer != null)
      {
        if (analyzer.HasNoContent())
        {
          AskToAnalyze();
          return true;
        }
      }

      return false;
    }

    /// <summary>
    /// Asks to analyze and returns true as soon as any check fails: the analyzer is empty, the
    /// element is invalid (unless skipValidation), there is no project file, the file is missing on
    /// disk, the project service does not know the file, or the document is of another kind or
    /// still invalid after a refresh. Returns false when the rule or element is null, the element
    /// is not an ICodeElementInfo, no document is found, or every check passes.
    /// </summary>
    public static Boolean RequireAnalysis(IRule rule, Boolean skipValidation)
    {
      if (rule != null)
      {
        if (rule.Element != null)
        {
          SolutionAnalyzer analyzer = (SolutionAnalyzer)ServiceManager.Services.GetService(typeof(SolutionAnalyzer));
          if (analyzer.HasNoContent())
          {
            AskToAnalyze();
            return true;
          }

          if (!skipValidation)
          {
            if (!rule.Element.IsValid())
            {
              AskToAnalyze();
              return true;
            }
          }

          ICodeElementInfo codeElement = rule.Element as ICodeElementInfo;
          if (codeElement != null)
          {
            IProjectFileInfo projectFileInfo = (codeElement as IElementInfo).ResolveProjectFile();
            if (projectFileInfo == null)
            {
              AskToAnalyze();
              return true;
            }

            String fileName = projectFileInfo.FullName;
            if (fileName == null || !File.Exists(fileName))
            {
              AskToAnalyze();
              return true;
            }

            IProjectService projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
            // A file with no project is looked up with a null project name.
            IProjectFile projectFile = projectService.GetProjectFileByFileName(projectFileInfo.Project != null ? projectFileInfo.Project.Name : null, fileName);
            if (projectFile == null)
            {
              AskToAnalyze();
              return true;
            }

            ICompilationUnitService compilationUnitService = (ICompilationUnitService)ServiceManager.Services.GetService(typeof(
            ICompilationUnitService));
            DocumentEntry document = compilationUnitService.GetDocument(projectFile.Key);
            if (document != null)
            {
              // Only documents of this kind are refreshed and the rule re-deserialized, so
              // validity is checked again against the refreshed content; any other kind asks for
              // analysis directly.
              if (document.GetKind() == OptionKind.Option1)
              {
                document.Refresh(false);
                rule.Deserialize();
                if (!(codeElement as IElementInfo).IsValid())
                {
                  AskToAnalyze();
                  return true;
                }
              }
              else
              {
                AskToAnalyze();
                return true;
              }
            }
          }
        }
      }

      return false;
    }

    public static void AskToAnalyze()
    {
      IMessageService messageService = (IMessageService)ServiceManager.Services.GetService(typeof(IMessageService));
      if (messageService != null)
      {
        if (messageService.AskQuestion(AnalyzeQuestion, TalreLio.Core.Constants.ApplicationShortName))
        {
          ExecuteAnalyzeCommandAndRelease();
        }
      }
    }

    public static Boolean ConfirmCorrections(UltraGridRow[] rows, RulesCollection rules)
    {
      // A row counts only if it is enabled and not a group-by row, and is tagged with an active
      // rule that can correct and has at least one auto-correction option.
      Int32 correctableCount = 0;
      for (Int32 index = 0, count = rows.Length; index < count; index++)
      {
        UltraGridRow row = rows[index];
        IRule rule = row.Tag as IRule;
        if (row.Activation != Activation.Disabled && rule != null)
        {
          if (rule.Status == ActiveStatus.Active)
          {
            if (rule.CanCorrect)
            {
              if (!row.IsGroupByRow)
              {
                if (rule.AutoCorrectionOptions != null)
                {
                  if (rule.AutoCorrectionOptions.Length > 0)
                  {
                    correctableCount++;
                  }
                }
              }
            }
          }
        }
      }

      IPropertyService propertyService = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
      Int32 limit = propertyService.GetProperty(
      "CorrectionLimit", DefaultCorrectionLimit);
      // With the default limit of 50, 50 correctable rows pass without a prompt and 51 ask for
      // confirmation; when the warning is turned off the method returns true whatever the count.
      if (correctableCount > limit)
      {
        Boolean showWarning = propertyService.GetProperty("ShowCorrectionLimitWarning", true);
        if (showWarning)
        {
          Boolean showAgain;
          MessageService messageService = (MessageService)ServiceManager.Services.GetService(typeof(MessageService));
          DialogResult result = messageService.ShowCustomMessageBox(
          String.Concat(
          "Are you sure you want to correct more than ", limit.ToString(), " violations?"), MessageBoxIcon.Question,
          35, out showAgain);
          // Unticking the dialog's show-again choice stores the setting as the string form of
          // false, which turns off later prompts.
          if (!showAgain)
          {
            propertyService.SetProperty("ShowCorrectionLimitWarning", false.ToString());
          }

          // Any answer other than Yes cancels the corrections.
          return result == System.Windows.Forms.DialogResult.Yes;
        }
      }

      return true;
    }

    const Int32 EnabledFlag = 2;
    const Int32 DefaultCorrectionLimit = 50;
    const String AnalyzeQuestion =
    "To perform the requested action it is required to Analyze solution.\n\nDo you want to Analyze it now?";
  }
}
