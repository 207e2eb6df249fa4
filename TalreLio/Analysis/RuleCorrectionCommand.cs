/*
 * Applies one chosen correction from a menu command to the active rule-violation row of the
 * analysis grid. ProcessMessage derives the correction index from the stored command ID and wraps
 * the work first in BeginBatch/EndBatch and then in SetCorrecting(true)/SetCorrecting(false). It
 * then hands the active row to CorrectRule. CorrectRule checks that the row and rule can be
 * corrected and runs the rule's correction inside an undo context. On success it marks the row as
 * done; on failure it reports to the output view, the task list and, outside batch mode, the user.
 * In batch mode, counters passed by reference and a progress form tally results across rows.
 */
using System;
using System.Globalization;
using Infragistics.Win.UltraWinGrid;
using System.Windows.Forms;
namespace Analysis {
	/// <summary>
	/// Applies the selected correction to a rule violation in the analysis grid.
	/// </summary>
	internal class RuleCorrectionCommand : GridRuleHandlerBase {
		/// <summary>
		/// The URL to the checkout failed topic in the help file.
		/// </summary>
		internal const string CheckoutFailedHelpUrl = @"mk:@MSITStore:{0}Help\CodeIt.Right.chm::/Html/CheckoutFailed.htm";
		
		/// <summary>
		/// Toggles pretty listing while a correction runs.
		/// </summary>
		private PrettyListingToggle prettyListingToggle;
		
		/// <summary>
		/// Indicates whether we are correcting files.
		/// </summary>
		protected bool isCorrecting;
		
		/// <summary>
		/// Indicates whether the user has not yet been sent to the checkout failed help topic.
		/// </summary>
		protected bool isCheckingOut;
        
        /// <summary>
		/// Initializes a new instance of the <see cref="RuleCorrectionCommand"/> class.
		/// </summary>
		public RuleCorrectionCommand() {
		}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="RuleCorrectionCommand"/> class.
		/// </summary>
		/// <param name="commandID">The command identifier of the menu command.</param>
		/// <param name="menuHandle">The handle of the menu.</param>
		public RuleCorrectionCommand(uint commandID, System.IntPtr menuHandle) {
			// The command ID is kept in windowHandleValue because ProcessMessage later subtracts a
			// fixed base from it to get the correction index.
			windowHandleValue = commandID;
			objectHandleValue = menuHandle;
		}
		
		/// <summary>
		/// Gets a value indicating whether we are correcting files.
		/// </summary>
		/// <returns>
		/// <c>true</c> if we are correcting files; otherwise, <c>false</c>.
		/// </returns>
		public bool IsCorrecting() {
			// Reads only the flag; it does not query the solution view.
			return isCorrecting;
		}
		
		/// <summary>
		/// Sets a value indicating whether we are correcting files and updates the solution view.
		/// </summary>
		/// <param name="value"><c>true</c> if we are correcting files; otherwise, <c>false</c>.</param>
		public void SetCorrecting(bool value) {
			// Callers set this to true before a correction and back to false in a finally block,
			// so the flag cannot stay set after a failure.
			isCorrecting = value;
			// The solution view is refreshed on every change so it matches the new flag; if the
			// grid service is not registered, only the flag changes.
			var rulesView = (ViolationViewGridService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(ViolationViewGridService));
			if (rulesView != null)
				rulesView.UpdateSolutionView();
		}

		/// <summary>
		/// Performs the default action.
		/// </summary>
		/// <param name="inputPtr">The input PTR.</param>
		/// <param name="outputPtr">The output PTR.</param>
		public override void ProcessMessage(System.IntPtr inputPtr, System.IntPtr outputPtr) {
			// Get suggestion index
			uint idx = windowHandleValue - 12832u;

			// BeginBatch runs before the try block and EndBatch runs in its finally block, so
			// pretty listing is always switched back even when correcting throws.
			BeginBatch();
			
			// Get rules view
			ViolationViewGridService rulesView = (ViolationViewGridService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(ViolationViewGridService));
			// The flag is set before any service work and cleared in the finally block below.
			SetCorrecting(true);
			
			// isCheckingOut starts true and is cleared only when CorrectRule sends the user to the
			// checkout-failed help topic; the check after correcting reads it.
			try {
				// Correct files
				isCheckingOut = true;
				var outputViewService = (TalreLio.Core.Services.OutputViewService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.Core.Services.OutputViewService));
				// The output view is cleared so its messages belong to this correction run only.
				outputViewService.Clear();
				
				if (rulesView != null) {
					// The solution view is refreshed before the active row is read, so the row
					// reflects current data.
					rulesView.RefreshSolutionView();
					
					// Get grid
					Infragistics.Win.UltraWinGrid.UltraGrid grid = rulesView.SolutionView();
					
					AnalysisGridPanel panel = rulesView.SolutionView();
					
					if (panel != null) {
						if (panel.ActiveRow != null) {
							// The solution is parsed again with the profile languages before the
							// correction, when the parser service is available.
							var parserService = (SolutionParserService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(SolutionParserService));
							
							if (parserService != null)
								parserService.ParseWithProfileLanguages(false, false);
							
							var ambience = (TalreLio.CodeObjectModel.Reflection.IAmbienceAddInService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IAmbienceAddInService));
							
							Infragistics.Win.UltraWinGrid.UltraGridRow correctionRow = panel.ActiveRow;
							
							if (correctionRow == null)
								return;
							
							// The grid leaves edit mode before the rule behind the row is changed.
							grid.PerformAction(UltraGridAction.ExitEditMode);
							
							// Rows whose bound object is not an IRule are left untouched, and the
							// method returns early; the finally block still runs.
							var rule = correctionRow.ListObject as TalreLio.CodeItRight.Sdk.Core.Rules.IRule;
							
							if (rule == null)
								return;
								
							// Set rule correction
							rule.SelectedCorrectionIndex = (int)idx;
							
							// These locals exist only because CorrectRule takes its counters by
							// ref; a single interactive correction passes isBatch false and no
							// progress form, so the counts are not read afterwards.
							bool removed = false;
							int totalCount = 0;
							int successCount = 0;
							int errorCount = 0;
							int abortCount = 0;
							
							// The correction index goes in both as the argument and as the rule's
							// selected index; for example, a command ID of 12834 gives index 2.
							if (this.CorrectRule(rule.SelectedCorrectionIndex, grid, correctionRow, rule, outputViewService, null, ref removed, ref totalCount, ref successCount, ref errorCount, ref abortCount, false))
								rule = null;

							// This call is skipped when the checkout-failed help topic was opened
							// during the correction.
							if (isCheckingOut) {
								try {
									SelfHolder051.Invoke(ambience.ApplicationObject.ActiveWindow);
								} catch (System.Exception) {
								}
							}
							
							// Cells, columns and rows are cleared in separate try blocks so a
							// failure in one still lets the others be cleared.
							try {
								panel.Selected.Cells.Clear();
							} catch (System.Exception) {
							}
							
							try {
								panel.Selected.Columns.Clear();
							} catch (System.Exception) {
							}
							
							try {
								panel.Selected.Rows.Clear();
							} catch (System.Exception) {
							}
								
							// Clearing the active row leaves no row selected after the correction,
							// whatever its outcome.
							panel.ActiveRow = null;
						}
					}
				}
				
				// The solution is marked changed and violations are refreshed after every attempt
				// that got this far, corrected or not.
				rulesView.NotifySolutionChanged();
				rulesView.RefreshViolations();
			} catch (System.InsufficientMemoryException) {
				// Memory exceptions are rethrown rather than passed to the handled-exception
				// service.
				throw;
			} catch (System.OutOfMemoryException) {
				throw;
			} catch (System.Exception ex) {
				var handledExceptionService = (TalreLio.CodeObjectModel.Reflection.IHandledExceptionService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IHandledExceptionService));
				// Any other failure goes to the handled-exception service, and the finally block
				// still restores state.
				handledExceptionService.HandledExceptionHandler(ex);
			} finally {
				// The finally block resets the correcting flag, sends statistics and ends the
				// batch, in that order, whatever happened above.
				SetCorrecting(false);
				
				var statService = (TalreLio.CodeObjectModel.Reflection.IStatisticsService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IStatisticsService));
				statService.SendStatistics();
				
				EndBatch();
			}
		}
		
		/// <summary>
		/// Returns true only when the rule's correction succeeded and its undo context was not
		/// aborted. The counters are updated only in batch mode, and in that mode progressBar must
		/// be non-null because several progress calls use it unchecked.
		/// </summary>
		protected bool CorrectRule(int selectedSuggestionIndex, Infragistics.Win.UltraWinGrid.UltraGrid grid, Infragistics.Win.UltraWinGrid.UltraGridRow row, TalreLio.CodeItRight.Sdk.Core.Rules.IRule rule, TalreLio.Core.Services.OutputViewService outputViewService, CorrectionReportForm progressBar, ref bool removed, ref int totalCount, ref int successCount, ref int errorCount, ref int cancelCount, bool isBatch) {
			string statusText = string.Empty;
		
			// Each of these nested checks must pass before anything is corrected. A row set to
			// NoEdit, a missing or inactive rule, a rule that cannot correct, a true row-state
			// check or empty correction options all fall through to the skipped-row handling at
			// the end.
			if (RowActivationAccessor.Invoke(row) != Infragistics.Win.UltraWinGrid.Activation.NoEdit) {
				if (rule != null) {
					if (rule.Status == TalreLio.CodeItRight.Sdk.Core.Rules.ActiveStatus.Active) {
						if (rule.CanCorrect) {
							if (!RowStateChecker.Invoke(row)) {
								string[] autoCorrectionOptions = rule.AutoCorrectionOptions;
								
								if (autoCorrectionOptions != null && autoCorrectionOptions.Length > 0) {
									// Open undo context
									var undoContextService = (TalreLio.CodeObjectModel.Reflection.IUndoContextService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IUndoContextService));
									
									// In batch mode every row that passes the checks is counted,
									// selected and made active. The progress text then shows the
									// rule's file path shortened by CompactPath to 50.
									if (isBatch) {
										totalCount++;
										row.Selected = true;
										
										grid.ActiveRow = row;
										
										string ruleFile = rule.GetFullFileName();
										if (ruleFile != null && ruleFile.Length > 0) {
											progressBar.UpdateProgress(NativeMethods.CompactPath(string.Concat("Processing \"", ruleFile, "\""), 50));
										} else {
											progressBar.UpdateProgress();
										}
									}
									
									try {
										// Deserialize is inside the try block whose finally calls
										// Cleanup, so Cleanup runs on every path from here.
										rule.Deserialize();
										
										if (!rule.IsStyleCopRule) {
											if (rule.Element != null) {
												// A stale element is reported to the task list and
												// output view before any undo context is opened. Its
												// correct button is disabled; the user gets a growl
												// error interactively, while a batch counts it as
												// cancelled and records ServiceKind.Second.
												if (!rule.Element.IsValid()) {
													string errorMessage = "Correction failed: Code element context has changed, please run analysis again.";
													string statusMessageFormat = "Correction failed for rule ‘{0}’: Code element context has changed, please run analysis again.\n\n";
													string statusMessage = string.Format(CultureInfo.InvariantCulture, statusMessageFormat, new object[] { rule.Title });
													
													outputViewService.AddRowToTaskList("User", "User", statusMessage, EnvDTE.vsTaskPriority.vsTaskPriorityHigh, EnvDTE.vsTaskIcon.vsTaskIconCompile, string.Empty, 0);
													outputViewService.AddRow(statusMessage);
													
													if (row.Cells != null) {
														try {
															SingletonHolder042.Invoke(row.Cells["CorrectButton"], Infragistics.Win.UltraWinGrid.Activation.NoEdit);
														} catch (System.Exception) {
														}
													}
													
													if (!isBatch) {
														var messageService = (TalreLio.Core.Services.MessageService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.Core.Services.MessageService));
														messageService.ShowGrowlError(errorMessage);
													} else {
														cancelCount++;
													}
													
													if (isBatch && progressBar != null)
														progressBar.RecordResult(ServiceKind.Second);
													
													return false;
												}
											}
										}

										// The removed flag makes this block run once per batch:
										// the first correctable row shows the progress form and
										// pumps pending window messages.
										if (isBatch && !removed) {
											removed = true;
											
											if (progressBar != null)
												progressBar.Show();
											
											Application.DoEvents();
										}

										// Naming regions are taken before the correction so they
										// can be queued for review again in the file the corrected
										// rule resolves to.
										TalreLio.CodeObjectModel.Reflection.RegionCollection regs = InstantReviewWorkersPool.Instance.GetNamingRegions(rule);

										// Exception may be thrown here if the original code context has changed
										try {
											// Every path after opening the context either closes
											// it (success) or aborts it, so the rule's edits form
											// one undo step.
											undoContextService.OpenUndoContext(string.Concat("CodeIt.Right correct for rule: ", rule.Name), true);

											bool isCorrected = false;

											try {
												isCorrected = rule.Correct(selectedSuggestionIndex);

												if (isCorrected && regs != null) {
													TalreLio.CodeItRight.Sdk.Core.Reflection.IProjectFileInfo fileInfo = null;
													TalreLio.CodeItRight.Sdk.Core.Reflection.IRegionInfo regionInfo = null;
													
													rule.ResolveElementLocation(out fileInfo, out regionInfo);

													if (fileInfo != null)
														InstantReviewWorkersPool.Instance.EnqueueRegions(fileInfo.FullName, regs);
												}
											} catch (TalreLio.CodeItRight.Sdk.Core.Exceptions.CirCorrectException ce) {
												isCorrected = false;

												statusText = ce.Message;
												string errorMessage = string.Concat("Correction failed: ", statusText);
												string statusMessage = string.Concat(string.Format(CultureInfo.InvariantCulture, "Correction failed for rule ‘{0}’: ", new object[] { rule.Title }), statusText);
												
												// Only this exact exception text gets the advice to
												// run analysis again appended.
												if (statusText == "Code element context has changed") {
													errorMessage = string.Concat(errorMessage, ", please run analysis again.");
													statusMessage = string.Concat(statusMessage, ", please run analysis again.");
												}
												
												undoContextService.AbortUndoContext();
												
												outputViewService.AddRowToTaskList("User", "User", statusMessage, EnvDTE.vsTaskPriority.vsTaskPriorityHigh, EnvDTE.vsTaskIcon.vsTaskIconCompile, string.Empty, 0);
												outputViewService.AddRow(statusMessage);
												
												if (!isBatch) {
													var ms = (TalreLio.Core.Services.MessageService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.Core.Services.MessageService));
													ms.ShowGrowlError(errorMessage);
												}
											} catch (TalreLio.Core.Services.SaveCanceledException sce) {
												isCorrected = false;

												statusText = sce.Message;

												if (!isBatch) {
													if (MessageBoxHelper.ShowCheckoutFailedMessageBox(sce.Message) == System.Windows.Forms.DialogResult.Yes) {
														isCheckingOut = false;

														var sessionService = (SessionService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(SessionService));
														sessionService.GetSession().ShowHelpTopic(string.Format(CheckoutFailedHelpUrl, TalreLio.Core.Services.FileUtilityService.InstalledAppPath));
													}
												}
											} catch (System.Exception ex) {
												isCorrected = false;

												statusText = ex.Message;
											}
											
											if (isBatch && progressBar != null) {
												InstanceHolder118.Invoke(progressBar);
											}
											
											// When the context was not aborted, the outcome
											// depends on isCorrected. A project or solution that
											// cannot be found is recorded under a single-space
											// solution name.
											if (!undoContextService.IsAborted) {
												var proj = GetRuleProject(rule);
												string solution = (proj == null || proj.Solution == null) ? " " : proj.Solution.Name;
																							
												if (isCorrected) {
													// A corrected row is locked, and its CanCorrect cell
													// is locked and set to false. The row is struck out
													// while the correct button cell is kept unstruck.
													InstanceHolder1342.Invoke(row, Infragistics.Win.UltraWinGrid.Activation.NoEdit);
													
													if (row.Cells != null) {
														try {
															SingletonHolder042.Invoke(row.Cells["CanCorrect"], Infragistics.Win.UltraWinGrid.Activation.NoEdit);
															row.Cells["CanCorrect"].Value = false;
														} catch (System.Exception) {
														}
													}

													try {
														row.Appearance.FontData.Strikeout = Infragistics.Win.DefaultableBoolean.True;
													} catch (System.Exception) {
													}
													
													if (row.Cells != null) {
														try {
															row.Cells["CorrectButton"].Appearance.FontData.Strikeout = Infragistics.Win.DefaultableBoolean.False;
														} catch (System.Exception) {
														}
													}
													
													var rulesView = (ViolationViewGridService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(ViolationViewGridService));
													
													if (rulesView != null)
														rulesView.AddPendingRule(rule);
													
													CrdataEditorPane editorPane = null;

													try {
														// The editor pane is taken four parents above the
														// grid; when that cast fails, no row-activation undo
														// unit is added and the correction still counts.
														editorPane = (CrdataEditorPane)grid.Parent.Parent.Parent.Parent;
														editorPane.GetUndoManager().Add(new CorrectionActivationUndoUnit(row));
													} catch (System.Exception) {
													}
													
													undoContextService.CloseUndoContext();
													
													// Interactive corrections resubscribe documents for
													// review markers; batch corrections only count the
													// success.
													if (isBatch) {
														successCount++;
													} else {
														var markerService = (InstantReviewMarkerService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(InstantReviewMarkerService));
														markerService.SubscribeDocuments();
													}

													var statService = (TalreLio.CodeObjectModel.Reflection.IStatisticsService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IStatisticsService));
													// Success adds 1 to the third statistics argument;
													// failure, below, adds 1 to the fourth.
													statService.UpdateRuleStatistics(rule.ID, 0, 1, 0, solution);
													
													var parser = (TalreLio.CodeObjectModel.Reflection.IParserService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IParserService));
													parser.DisposeClassBaseClasses();
													
													if (isBatch && progressBar != null) {
														progressBar.RecordResult(ServiceKind.None);
													}
													
													return true;
												} else {
													// A failure with no captured message is reported as
													// "Operation failed".
													if (statusText.Length == 0) {
														statusText = "Operation failed";
													}
													
													undoContextService.AbortUndoContext();
													
													if (isBatch) {
														errorCount++;
													}
													
													var statService = (TalreLio.CodeObjectModel.Reflection.IStatisticsService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IStatisticsService));
													statService.UpdateRuleStatistics(rule.ID, 0, 0, 1, solution);
												}
											} else {
												// This branch covers contexts already aborted, as by
												// the CirCorrectException handler; it only fills a
												// default message and counts the error.
												if (statusText == null || statusText.Length == 0) {
													statusText = "Undo context was aborted";
												}
												
												if (isBatch) {
													errorCount++;
												}
											}
										} catch (System.ArgumentOutOfRangeException aoe) {
											statusText = aoe.Message;
											// Line breaks in the message are turned into ", " so
											// the output row holds the error text on one line.
											string errorMessage = aoe.Message.Replace(Environment.NewLine, ", ");
											
											outputViewService.AddRow(string.Format(CultureInfo.InvariantCulture, "\n  error: {0} : {1}", new object[] { (rule.File == null) ? string.Empty : rule.File, errorMessage }));
											
											undoContextService.AbortUndoContext();
											
											if (isBatch) {
												errorCount++;
											}
										} catch (System.NotImplementedException nie) {
											statusText = nie.Message;
											
											var ms = (TalreLio.CodeObjectModel.Reflection.IMessageService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IMessageService));
											
											if (ms != null)
												ms.ShowExclamation("To be added.", TalreLio.Core.Constants.ApplicationShortName);
											
											undoContextService.AbortUndoContext();
											
											if (isBatch) {
												errorCount++;
											}
										} catch (System.OutOfMemoryException) {
											// Out-of-memory is rethrown; all other exceptions
											// below are reported and abort the undo context.
											throw;
										} catch (System.Exception e) {
											statusText = e.Message;
											var exceptionservice = (TalreLio.CodeObjectModel.Reflection.IHandledExceptionService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IHandledExceptionService));
											
											exceptionservice.HandledExceptionHandler(e);
											
											if (isBatch) {
												outputViewService.AddRow(string.Format(CultureInfo.InvariantCulture, "\n  error: {0} : {1}", new object[] { (rule.File == null) ? string.Empty : rule.File, e.Message }));
												errorCount++;
											}
											
											undoContextService.AbortUndoContext();
										}
										
										if (isBatch) {
											// Every failed batch row records ServiceKind.First
											// with its status text; successes and skipped rows
											// returned or record earlier.
											progressBar.RecordResult(ServiceKind.First, statusText);
										}
										
										return false;
									} finally {
										rule.Cleanup();
									}
								}
							}
						}
					}
				}
			}
				
			// Rows that failed the checks above are still shown in the batch progress and recorded
			// as ServiceKind.Second, so the form accounts for each row passed in.
			if (isBatch) {
				var ruleFileName = rule.GetFullFileName();
				
				if (ruleFileName != null)
					progressBar.UpdateProgress(NativeMethods.CompactPath(string.Concat("Processing \"", ruleFileName, "\""), 50));
				else
					progressBar.UpdateProgress();
				
				progressBar.RecordResult(ServiceKind.Second);
			}
			
			return false;
		}
        
        /// <summary>
		/// Starts a correction batch by switching pretty listing through a new toggle.
		/// </summary>
		protected void BeginBatch() {
			// Each batch makes a new toggle; EndBatch must follow, since it uses this field
			// without a null check.
			prettyListingToggle = new PrettyListingToggle();
			prettyListingToggle.EnablePrettyListing();
		}

		/// <summary>
		/// Ends a correction batch and releases the pretty listing toggle.
		/// </summary>
		protected void EndBatch() {
			// The toggle is dropped after pretty listing is switched back, so a second EndBatch
			// without a BeginBatch would fail.
			prettyListingToggle.DisablePrettyListing();
			prettyListingToggle = null;
		}
		
		/// <summary>
		/// Gets the rule project for the specified rule object.
		/// </summary>
		/// <param name="rule">The rule.</param>
		/// <returns>The parent project.</returns>
		internal static TalreLio.CodeObjectModel.Reflection.IProject GetRuleProject(TalreLio.CodeItRight.Sdk.Core.Rules.IRule rule) {
			// Returns null when the rule has no project name or no solution is open; otherwise the
			// lookup is by project name in the current solution.
			string projectName = rule.Project;
			
			if (projectName != null && projectName.Length > 0) {
				var projectService = (TalreLio.CodeObjectModel.Reflection.IProjectService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IProjectService));
				var solutionFile = projectService.CurrentOpenSolution;
			
				if (solutionFile != null)
					return solutionFile.GetProjectByProjectName(projectName);
			}
			
			return null;
		}
	}
}
