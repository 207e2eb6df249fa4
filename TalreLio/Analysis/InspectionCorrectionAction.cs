// ReSharper disable StringLiteralTypo
using System;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using Infragistics.Win.UltraWinGrid;
using Microsoft.VisualStudio.OLE.Interop;

using TalreLio.Core.Services;
using TalreLio.CodeItRight.RulesEngine.Services;
using TalreLio.CodeItRight.Gui;

using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Core.Collections;
using TalreLio.CodeObjectModel.Reflection;

namespace Analysis
{
    /// <summary>
    /// Excludes the file of the grid's active violation. The rule behind the active row is found
    /// with ResolveRuleFromRow, and the chosen note is finally passed to UpdateRuleNote.
    /// </summary>
    internal sealed class ExcludeFileCommand : GridRuleHandlerBase
    {
        public ExcludeFileCommand()
        {
            this.windowHandleValue = 8753;
        }

        /// <summary>
        /// The command is enabled only in solution scope, when the active row resolves to a rule
        /// with a non-empty file name and no more than one rule is selected.
        /// </summary>
        public override OLECMDF CommandStatus()
        {
            {
                ViolationViewGridService taskService = (ViolationViewGridService)ServiceManager.Services.GetService(typeof(ViolationViewGridService));

                if (taskService != null)
                {
                    if (!taskService.IsSolutionScope())
                    {
                        // Outside solution scope no flags are returned and the caption is left
                        // untouched.
                        return default(OLECMDF);
                    }

                    if (taskService.SolutionView() != null)
                    {
                        if (taskService.SelectedRules() != null)
                        {
                            if (taskService.SelectedRules().Count > 1)
                            {
                                // With several rules selected the command is greyed and its
                                // previous caption is kept, because this return comes before any
                                // SetCommandText call.
                                return OLECMDF.OLECMDF_SUPPORTED;
                            }
                        }

                        UltraGridRow gridRow = taskService.SolutionView().ActiveRow;

                        if (gridRow != null)
                        {
                            IRule rule = ResolveRuleFromRow(gridRow);

                            if (rule != null)
                            {
                                string fileName = rule.GetFullFileName();

                                if ((fileName != null) && (fileName.Length > 0))
                                {
                                    // Path.GetFileName drops the folder, so "C:\Src\Foo.cs"
                                    // becomes "Foo.cs", and CompactPath is given a limit of 50.
                                    // The '&' marks 'i' as the accelerator.
                                    NativeMethods.SetCommandText(objectHandleValue, String.Format(CultureInfo.CurrentCulture, "Exclude F&ile '{0}'", NativeMethods.CompactPath(Path.GetFileName(fileName), 50)));

                                    return OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_ENABLED;
                                }
                            }
                        }
                    }
                }

                // Every path that reaches this point resets the caption to its generic form and
                // reports the command as greyed.
                NativeMethods.SetCommandText(objectHandleValue, "Exclude F&ile");
                return OLECMDF.OLECMDF_SUPPORTED;
            }
        }

        /// <summary>
        /// Follows the same confirm-then-note sequence as rule exclusion, but it uses its own
        /// warning setting and ends by updating the note on the row's rule.
        /// </summary>
        public override void ProcessMessage(IntPtr inArg, IntPtr outArg)
        {
            Application.DoEvents();

            try
            {
                ViolationViewGridService taskService = (ViolationViewGridService)ServiceManager.Services.GetService(typeof(ViolationViewGridService));

                if (taskService != null)
                {
                    if (taskService.SolutionView() != null)
                    {
                        UltraGridRow gridRow = taskService.SolutionView().ActiveRow;
                        
                        if (gridRow != null)
                        {
                            IRule rule = ResolveRuleFromRow(gridRow);
                            if (rule != null)
                            {
                                // Check if a warning should be shown
                                IPropertyService properties = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));

                                // ShowExcludeModuleWarning is a separate setting from the rule
                                // warning, so opting out of one dialog leaves the other one
                                // showing.
                                if (properties.GetProperty("ShowExcludeModuleWarning", true))
                                {
                                    bool showAgain;

                                    DialogResult result = MessageBoxHelper.ShowCustomMessageBox("Are you sure you want to exclude selected file from the active list?", MessageBoxIcon.Question, MessageBoxCheckbox.DonNotShowAgain, out showAgain);
                                    // The opt-out is saved even when the user then answers No.
                                    if (!showAgain)
                                    {
                                        properties.SetProperty("ShowExcludeModuleWarning", false.ToString());
                                    }

                                    if (result != DialogResult.Yes)
                                    {
                                        return;
                                    }
                                }

                                // Ask for a reason of exclusion if needed 
                                Note exclusionNote = null;

                                // RequireExcludeComments is the same setting the rule exclusion
                                // reads. Cancelling the form returns before any note is applied.
                                if (properties.GetProperty<bool>("RequireExcludeComments", false))
                                {
                                    using (AddExcludeNoteForm form = new AddExcludeNoteForm())
                                    {
                                        if (form.ShowDialog(ApplicationWrapper()) == DialogResult.OK)
                                        {
                                            string noteText = form.NoteText;
                                            exclusionNote = new Note(noteText);

                                        }
                                        else
                                        {
                                            return;
                                        }
                                    }
                                }
                                else
                                {
                                    // Without the requirement, an empty note is still passed, so
                                    // UpdateRuleNote always receives a Note object.
                                    exclusionNote = new Note(string.Empty);
                                }
                                                              

                                // The rule resolved from the row is passed as it is, not cloned,
                                // together with the note.
                                taskService.UpdateRuleNote(rule, exclusionNote);
                            
                            }
                        }
                    }
                }
            }
            catch (InsufficientMemoryException)
            {
                // Memory exhaustion propagates; all other exceptions are handed to the
                // handled-exception service.
                throw;
            }
            catch (OutOfMemoryException)
            {
                throw;
            }
            catch (Exception ex)
            {
                IHandledExceptionService exceptionHandler = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                exceptionHandler.HandledExceptionHandler(ex);
            }
        }
    }

    /// <summary>
    /// Runs the correction inherited from CorrectAllCommand, limited by the GetSelectedRows
    /// override to the data rows under the active group-by row.
    /// </summary>
    internal sealed class CorrectCheckedCommand : CorrectAllCommand
    {
        private const string ReanalysePrompt = "The solution was changed and analysis is required. Do you want to analyse the solution now?";

        public CorrectCheckedCommand()
        {
            this.windowHandleValue = 8774;
        }

        /// <summary>
        /// The command is hidden unless batch correction is allowed. It is enabled only on a file
        /// or project group row that passes the service's expand or collapse check.
        /// </summary>
        public override OLECMDF CommandStatus()
        {
            {
                IPropertyService properties = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
                // AllowBatchCorrectionAction defaults to false. SUPPORTED | INVISIBLE hides the
                // menu item while still claiming the command.
                if (properties.GetProperty("AllowBatchCorrectionAction", false) == false)
                {
                    return OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_INVISIBLE;
                }

                // The generic caption is set before the remaining checks, so only the group
                // branches below need to override it.
                NativeMethods.SetCommandText(objectHandleValue, "Correct Checked");

                AnalyzeService analyzeService = (AnalyzeService)ServiceManager.Services.GetService(typeof(AnalyzeService));

                if (analyzeService.IsEmptySolution)
                {
                    // An empty solution leaves the command visible but greyed.
                    return OLECMDF.OLECMDF_SUPPORTED;
                }
                
                if (HasOpenProjects())
                {
                    ViolationViewGridService taskService = (ViolationViewGridService)ServiceManager.Services.GetService(typeof(ViolationViewGridService));

                    if (taskService != null)
                    {
                        if (!taskService.IsSolutionScope())
                        {
                            return default(OLECMDF);
                        }

                        if (taskService.SolutionView() != null)
                        {
                            UltraGridGroupByRow groupByRow = taskService.SolutionView().ActiveRow as UltraGridGroupByRow;
                            if (groupByRow != null)
                            {
                                // Captions are matched with Contains, and "File" is tested first,
                                // so a caption containing both words takes the file branch. File
                                // groups need CanExpandGroup and project groups need
                                // CanCollapseGroup before the command is enabled.
                                if (groupByRow.Column.Header.Caption.Contains("File"))
                                {
                                    NativeMethods.SetCommandText(objectHandleValue, "Correct Checked (In File)");

                                    if (taskService.CanExpandGroup(groupByRow))
                                    {
                                        return OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_ENABLED;
                                    }
                                }
                                else if (groupByRow.Column.Header.Caption.Contains("Project"))
                                {
                                    NativeMethods.SetCommandText(objectHandleValue, "Correct Checked (In Project)");

                                    if (taskService.CanCollapseGroup(groupByRow))
                                    {
                                        return OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_ENABLED;
                                    }
                                }
                            }
                        }
                    }
                }

                return OLECMDF.OLECMDF_SUPPORTED;
            }
        }

        /// <summary>
        /// Returns the data rows beneath the active group-by row, or null when the active row is
        /// not a group-by row or has no child rows.
        /// </summary>
        protected internal override UltraGridRow[] GetSelectedRows()
        {
            ViolationViewGridService taskService = (ViolationViewGridService)ServiceManager.Services.GetService(typeof(ViolationViewGridService));

            if (taskService != null)
            {
                UltraGrid grid = taskService.SolutionView();
                UltraGridGroupByRow groupByRow = grid.ActiveRow as UltraGridGroupByRow;

                if (groupByRow != null)
                {
                    if (groupByRow.Rows != null)
                    {
                        // GetAllNonGroupByRows descends through any nested group-by levels, so a
                        // project group yields the leaf rows of all its subgroups.
                        return groupByRow.Rows.GetAllNonGroupByRows();
                    }
                }
            }

            return null;
        }
    }

    internal sealed class ClearRulesCommand : GridRuleHandlerBase
    {
        public ClearRulesCommand()
        {
            this.windowHandleValue = 8769;
        }

        public override OLECMDF CommandStatus()
        {
            {
                // The excluded-rules view reports no flags. Otherwise the command is enabled
                // whenever at least one rule is selected.
                ViolationViewGridService taskService = (ViolationViewGridService)ServiceManager.Services.GetService(typeof(ViolationViewGridService));

                if (taskService != null)
                {
                    if (taskService.CurrentScope() == ViolationViewGridService.ViewScope.ExcludedRules)
                    {
                        return default(OLECMDF);
                    }

                    RulesCollection rules = taskService.SelectedRules();

                    if (rules != null)
                    {
                        if (rules.Count > 0)
                        {
                            return OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_ENABLED;
                        }
                    }

                    return OLECMDF.OLECMDF_SUPPORTED;
                }

                return default(OLECMDF);
            }
        }

        /// <summary>
        /// With a non-empty selection it only calls SaveSolutionState. The selected rules
        /// themselves are not passed to the service.
        /// </summary>
        public override void ProcessMessage(IntPtr inArg, IntPtr outArg)
        {
            ViolationViewGridService taskService = (ViolationViewGridService)ServiceManager.Services.GetService(typeof(ViolationViewGridService));

            if (taskService != null)
            {
                RulesCollection rules = taskService.SelectedRules();

                if (rules != null)
                {
                    if (rules.Count > 0)
                    {
                        taskService.SaveSolutionState();
                    }
                }
            }
        }
    }

    /// <summary>
    /// One instance is made per profile menu entry. Its command number goes into windowHandleValue,
    /// and the handle goes into objectHandleValue, the field the other commands pass to
    /// SetCommandText.
    /// </summary>
    internal sealed class SelectProfileCommand : GridRuleHandlerBase
    {
        public SelectProfileCommand(uint commandID, IntPtr windowHandle)
        {
            this.windowHandleValue = commandID;
            this.objectHandleValue = windowHandle;
        }

        public override void ProcessMessage(IntPtr inArg, IntPtr outArg)
        {
            try
            {
                // The profile index is the command number's offset from 9504, so command 9506
                // selects profile 2. In unsigned arithmetic a number below 9504 wraps to a huge
                // value, which then fails the upper-bound check.
                uint arrayIndex = windowHandleValue - 9504;

                IProfileService profileService = (IProfileService)ServiceManager.Services.GetService(typeof(IProfileService));
                if (profileService != null)
                {
                    string[] profileNames = profileService.GetProfileNames();

                    if (profileNames != null)
                    {
                        int profileCount = profileNames.Length;

                        // The offset must fall inside the current list of profile names, so a
                        // command left over from a longer list does nothing.
                        if ((arrayIndex >= 0) && (arrayIndex < profileCount))
                        {
                            // The same offset is recomputed as an int for SetCurrentProfile.
                            profileService.SetCurrentProfile((int)windowHandleValue - 9504);
                        }
                    }
                }
            }
            catch (InsufficientMemoryException)
            {
                throw;
            }
            catch (OutOfMemoryException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // Exceptions other than memory exhaustion are reported through the
                // handled-exception service, so a failed profile switch does not propagate.
                IHandledExceptionService exceptionHandler = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                exceptionHandler.HandledExceptionHandler(ex);
            }
        }
    }

    internal sealed class ShowDialogCommand : GridRuleHandlerBase
    {
        public ShowDialogCommand()
        {
            this.windowHandleValue = 8754;
        }

        /// <summary>
        /// The command is always visible and enabled, independent of the grid state.
        /// </summary>
        public override OLECMDF CommandStatus()
        {
            {
                return OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_ENABLED;
            }
        }

        public override void ProcessMessage(IntPtr inArg, IntPtr outArg)
        {
            // The refactor dialog is shown modally, owned by the window from ApplicationWrapper,
            // and disposed when it closes.
            using (RefactorDialog refactorDialog = new RefactorDialog())
            {
                refactorDialog.ShowDialog(ApplicationWrapper());
            }
        }
    }
}
