/*
 * Supplies undo units and static helpers for an analysis grid panel. CorrectionActivationUndoUnit
 * flips a grid row between an editable state and a struck-through read-only state, registers
 * itself with the undo manager and starts or pushes back a shared timer, so a burst of toggles
 * ends in a single grid update and violation refresh. RuleFileUndoUnit queues the source region of
 * a rule's type element for another review pass. CorrectionHelper runs registered commands,
 * decides whether the solution must be analyzed before a rule can be acted on, and asks for
 * confirmation when many corrections are selected. Services are looked up from
 * ServiceManager.Services on each call.
 */
using System;
using System.Windows.Forms;
using System.Threading;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Core.Collections;
using Microsoft.VisualStudio.OLE.Interop;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core;
using TalreLio.Core.Services;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.CodeItRight.Services;
using Constants = TalreLio.Core.Constants;

namespace Analysis
{
	#region TimedUndoUnit

	internal sealed class CorrectionActivationUndoUnit : IOleUndoUnit
	{
        /// <summary>
        /// Shared by all instances so that toggles on any row feed one pending refresh; it is null
        /// when no refresh is waiting.
        /// </summary>
        private static System.Threading.Timer _timer;

        private UltraGridRow _row;
        private UltraGridCell _allowCell;
        private UltraGridCell _correctCell;

        public CorrectionActivationUndoUnit(UltraGridRow row)
        {
            _row = row;
            _allowCell = _row.Cells["CanCorrect"];
            _correctCell = _row.Cells["CorrectButton"];
        }

		/// <summary>
		/// Each call flips the row's state, so running Do again on the same unit reverses the
		/// previous call, which is how undo and redo both work here.
		/// </summary>
		public void Do(IOleUndoManager undoManager)
		{
		    AnalysisGridPanel view = null;
		    if (_row != null)
		    {
                if (!_row.IsDeleted)
                {
                    view = _row.Band.Layout.Grid as AnalysisGridPanel; 
                    if (view != null)
                    {
                        // The edits are bracketed by BeginUpdate and SetEditable(true) before and
                        // SetEditable(false) and EndUpdate(false) after, so cells can be changed
                        // while the grid is otherwise held read-only.
                        view.BeginUpdate();
                        view.SetEditable(true);

                        if (_row.Activation != Activation.NoEdit)
                        {
                            if (_allowCell != null)
                            {
                                // Example: on an editable row, CanCorrect is unchecked and locked,
                                // the correct button is locked without strikeout, and the whole
                                // row becomes NoEdit and struck through.
                                _allowCell.Activation = Activation.NoEdit;
                                _allowCell.Value = false;
                            }
                            if (_correctCell != null)
                            {
                                _correctCell.Appearance.FontData.Strikeout = DefaultableBoolean.False;
                                _correctCell.Activation = Activation.NoEdit;
                            }

                            _row.Activation = Activation.NoEdit;
                            _row.Appearance.FontData.Strikeout = DefaultableBoolean.True;
                        }
                        else
                        {
                            if (_allowCell != null)
                            {
                                _allowCell.Activation = Activation.AllowEdit;
                                _allowCell.Value = true;
                            }
                            if (_correctCell != null)
                            {
                                _correctCell.Appearance.FontData.Strikeout = DefaultableBoolean.False;
                                // On re-enabling, the correct button is Disabled rather than
                                // editable, while the CanCorrect cell is checked and made editable
                                // again.
                                _correctCell.Activation = Activation.Disabled;
                            }
                            _row.Activation = Activation.AllowEdit;
                            _row.Appearance.FontData.Strikeout = DefaultableBoolean.False;
                        }

                        view.SetEditable(false);
                        view.EndUpdate(false);
                    }
                }
		    }

			// The unit is registered even when the row is null or deleted or the grid is not an
			// AnalysisGridPanel.
			undoManager.Add(this);

			// The first toggle creates the timer, due in 2000 ms with a 500 ms period, and shows
			// the wait cursor; later toggles only reschedule it.
			if(_timer == null)
			{
			    if (view != null)
				{
					view.Cursor = Cursors.WaitCursor;
				}

				TimerCallback timerCallback = new TimerCallback(Timer_Elapsed);
				_timer = new System.Threading.Timer(timerCallback, null, 2000, 500);
			}
			else
			{
                // TryEnter does not wait: if another thread holds the timer's monitor, the due
                // time is not pushed back and the failure is only logged. Otherwise the refresh
                // moves to 2000 ms after the latest toggle.
                if (Monitor.TryEnter(_timer))
                {
                    try
                    {
                        bool disposed = _timer.Change(2000, 500);
                    }
                    finally
                    {
                        Monitor.Exit(_timer);                        
                    }
                }
                else
                {
                    UnhandledExceptionManager.LogHandler("EditorUndoUnit->Do-> _timer lock failed.");
                }	            
			}
		}

		public void GetDescription(out string pBstr)
		{
			pBstr = String.Empty;
		}

		public void GetUnitType(out Guid pClsid, out int plID)
		{
			pClsid = Guid.Empty;
			plID = 0;
		}

		public void OnNextAdd()
		{
		}

		/// <summary>
		/// Runs on a thread-pool thread. It updates the grid, then disposes the shared timer and
		/// sets it to null so the next toggle starts a fresh one, and finally refreshes violations
		/// through the grid service.
		/// </summary>
		private void Timer_Elapsed(Object state)
		{
		    AnalysisGridPanel view;
            if (_timer != null)
			{
				try
				{
				    // The row used here belongs to the instance whose Do created the timer, even
				    // if later toggles touched other rows.
				    view = _row.Band.Layout.Grid as AnalysisGridPanel;
				    if (view != null)
				    {
				        view.UpdateSafely(); 
				    }
				}
				catch(Exception ex)
				{
					UnhandledExceptionManager.LogExceptionHandler(ex);
				}

                if (_timer != null)
                {
                    _timer.Dispose();
                    _timer = null;                    
                }
			}

		    // This refresh runs on every callback, including one that finds the timer already
		    // cleared.
		    ViolationViewGridService service = (ViolationViewGridService)ServiceManager.Services.GetService(typeof(ViolationViewGridService));

            try
            {
                // Refresh suppression is switched on before notifying and refreshing, and it is
                // not switched back here.
                service.IsRefreshSuppressed = true;
                service.NotifySolutionChanged();                
                service.RefreshViolations();
            }
            catch(Exception ex)
            {
                UnhandledExceptionManager.LogExceptionHandler(ex);
            }
		}
	}

	#endregion

	internal sealed class RuleFileUndoUnit : IOleUndoUnit
	{
		private IRule _rule;

		public RuleFileUndoUnit(IRule rule)
		{
			_rule = rule;
		}

		/// <summary>
		/// Only a rule whose element is an ITypeInfo with a resolved range is queued; its range
		/// becomes a one-entry region collection queued under the file's full name. Any exception
		/// is only logged, and if it happens before registration the unit is not added to the undo
		/// manager.
		/// </summary>
		public void Do(IOleUndoManager undoManager)
		{
			IProjectFileInfo fileInfo = null;
			IRegionInfo range = null;

			try
			{
                if (_rule != null)
                {
                    if (_rule.Element is ITypeInfo)
                    {
                        _rule.ResolveElementLocation(out fileInfo, out range, false, true);
                        if (range != null)
                        {
                            RegionCollection regions = new RegionCollection(1);
                            IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
                            regions.Add(parserService.CreateRegion(range.StartLine, range.StartColumn, range.StartOffset, range.EndLine, range.EndColumn, range.EndOffset));
                            InstantReviewWorkersPool.Instance.EnqueueRegions(fileInfo.FullName, regions);
                        }
                    }
                }
                
				undoManager.Add(this);
			}
			catch (Exception ex)
			{
				UnhandledExceptionManager.LogExceptionHandler("FileUndoUnit->Do: ", ex);
			}
		}

		public void GetDescription(out string pBstr)
		{
			pBstr = String.Empty;
		}

		public void GetUnitType(out Guid pClsid, out int plID)
		{
			pClsid = Guid.Empty;
			plID = 0;
		}

		public void OnNextAdd()
		{
		}
	}

    internal sealed class CorrectionHelper
    {
        /// <summary>
        /// Used as the default value passed when reading the CorrectionLimit property.
        /// </summary>
        private const int _DefaultCorrectionLimit = 50;
        private const string _AnalyzeSolutionMessage = "To perform the requested action it is required to Analyze solution.\n\nDo you want to Analyze it now?";

        private CorrectionHelper()
        { }

        /// <summary>
        /// Runs the registered command only when its status has the OLECMDF_ENABLED bit set,
        /// passing zero pointers as the message arguments.
        /// </summary>
        public static void CloseDocument()
        {
            uint commandId = 8738;
            CommandRegistryService registry = (CommandRegistryService)ServiceManager.Services.GetService(typeof(CommandRegistryService));

            if (registry.HasCommand(commandId))
            {
                GridRuleHandlerBase command = registry.FindCommand(commandId);
                if (((int)command.CommandStatus() & (int)OLECMDF.OLECMDF_ENABLED) == (int)OLECMDF.OLECMDF_ENABLED)
                {
                    command.ProcessMessage(IntPtr.Zero, IntPtr.Zero);
                }
            }
        }

        /// <summary>
        /// Works like CloseDocument for a different command id, but also disposes the command in
        /// the finally block, even if ProcessMessage throws.
        /// </summary>
        public static void CloseDocumentAndRelease()
        {
            uint commandId = 8707;
            CommandRegistryService registry = (CommandRegistryService)ServiceManager.Services.GetService(typeof(CommandRegistryService));

            if (registry.HasCommand(commandId))
            {
                GridRuleHandlerBase command = registry.FindCommand(commandId);
                try
                {
                    if (((int)command.CommandStatus() & (int)OLECMDF.OLECMDF_ENABLED) == (int)OLECMDF.OLECMDF_ENABLED)
                    {
                        command.ProcessMessage(IntPtr.Zero, IntPtr.Zero);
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
        /// Returns true only after prompting because the solution is empty; a missing service or a
        /// non-empty solution returns false with no prompt.
        /// </summary>
        public static bool PromptForAnalysis()
        {
            AnalyzeService analyzeService = (AnalyzeService)ServiceManager.Services.GetService(typeof(AnalyzeService));
            if (analyzeService != null)
            {
                if (analyzeService.IsEmptySolution)
                {
                    AskToAnalyzeSolution();
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns true each time the user has been asked to analyze, and false when no check
        /// fails. A null rule or element returns false. The checks are, in order: empty solution,
        /// invalid element (skipped when checkIfRenamingElement is true), unresolved project file,
        /// a null or unsupported file name, a file unknown to the project service, and a pending
        /// parser change that is not queued. An element that is not an ICodeElementInfo skips every
        /// file check.
        /// </summary>
        public static bool PromptForAnalysis(IRule rule, bool checkIfRenamingElement)
        {
            if (rule != null)
            {
                if(rule.Element != null)
                {
                    AnalyzeService service = (AnalyzeService)ServiceManager.Services.GetService(typeof(AnalyzeService));
                    if (service.IsEmptySolution)
                    {
                        AskToAnalyzeSolution();
                        return true;
                    }
                    else
                    {
                        if (!checkIfRenamingElement)
                        {
                            if (!rule.Element.IsValid())
                            {
                                AskToAnalyzeSolution();
                                return true;
                            }
                        }

                        ICodeElementInfo elementInfo = (rule.Element as ICodeElementInfo);
                        if (elementInfo != null)
                        {
                            IProjectFileInfo projectFile = elementInfo.ResolveProjectFile();
                            if (projectFile == null)
                            {
                                AskToAnalyzeSolution();
                                return true;
                            }

                            string fullName = projectFile.FullName;
                            if (fullName == null || !((IProjectService)ServiceManager.Services.GetService(typeof(IProjectService))).IsSupportedProjectFile(fullName))
                            {
                                AskToAnalyzeSolution();
                                return true;
                            }

                            IProjectService projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
            				// A null project name is passed when the resolved file has no project.
            				IProjectFile file = projectService.GetProjectFileByFileName(projectFile.Project == null ? null : projectFile.Project.Name, fullName);

                            if (file == null)
                            {
                                AskToAnalyzeSolution();
                                return true;
                            }
                            else
                            {
                                SolutionParserService parserService = (SolutionParserService)ServiceManager.Services.GetService(typeof(SolutionParserService));
                                // With no pending change for the file, the method falls through
                                // and returns false.
                                PendingChange change = parserService.GetEntry(file.Key);
                                if (change != null)
                                {
                                    if (change.GetKind() == JobState.Queued)
                                    {
                                        // Example: a queued change is applied now, the rule is
                                        // rebuilt by Deserialize and the element is checked again,
                                        // so the user is prompted only if it is still invalid.
                                        change.ApplyChange(false);
                                        rule.Deserialize();
                                        if (!elementInfo.IsValid())
                                        {
                                            AskToAnalyzeSolution();
                                            return true;
                                        }
                                    }
                                    else
                                    {
                                        AskToAnalyzeSolution();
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
        /// A Yes answer closes and releases the document; a No answer or a missing message service
        /// does nothing.
        /// </summary>
        public static void AskToAnalyzeSolution()
        {
            IMessageService msgSvc = (IMessageService)ServiceManager.Services.GetService(typeof(IMessageService));
            if (msgSvc != null)
            {
                if (msgSvc.AskQuestion(_AnalyzeSolutionMessage, Constants.ApplicationShortName))
                {
                    CloseDocumentAndRelease();
                }
            }
        }

        /// <summary>
        /// Counts only the rows that would really be corrected. Rows set to NoEdit, rows without an
        /// IRule, inactive rules, rules that cannot correct, filtered-out rows and rules with null
        /// or empty correction options are all skipped.
        /// </summary>
        public static bool ConfirmCorrectionLimit(UltraGridRow[] allCheckedRows, RulesCollection selectedRules)
        {
            int correctionCount = 0;
            for(int i=0, size=allCheckedRows.Length;i<size;i++)
            {
                UltraGridRow row = allCheckedRows[i];
                IRule rule = row.ListObject as IRule;

                if (row.Activation == Activation.NoEdit)
                {
                    continue;
                }

                if (rule == null)
                {
                    continue;
                }

                if (rule.Status != ActiveStatus.Active)
                {
                    continue;
                }

                if(!rule.CanCorrect)
                {
                    continue;
                }

                if (!row.IsFilteredOut)
                {
                    if (rule.AutoCorrectionOptions != null)
                    {
                        if (rule.AutoCorrectionOptions.Length > 0)
                        {
                            correctionCount += 1;
                        }
                    }
                }
            }

            IPropertyService _propertyService = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
            // Example: with a limit of 50, 51 countable rows bring up the warning, while exactly
            // 50 return true without asking.
            int limit = _propertyService.GetProperty("CorrectionLimit", _DefaultCorrectionLimit);
            
            if (correctionCount > limit)
            {
                bool showWarning = _propertyService.GetProperty("ShowCorrectionLimitWarning", true);
                if (showWarning)
                {
                    bool checkBoxValue;
                    MessageService messageService = (MessageService)ServiceManager.Services.GetService(typeof(MessageService));

                    DialogResult result = messageService.ShowCustomMessageBox("Are you sure you want to correct more than " + limit.ToString() + " violations?", MessageBoxIcon.Question, 35, out checkBoxValue);
                    // Clearing the dialog's check box stores false, which turns off this warning
                    // for later calls.
                    if (!checkBoxValue)
                    {
                        _propertyService.SetProperty("ShowCorrectionLimitWarning", false.ToString());
                    }

                    // Only a Yes answer confirms; any other dialog result returns false.
                    return result == DialogResult.Yes;
                }                
            }

            return true;
        }
    }
}
