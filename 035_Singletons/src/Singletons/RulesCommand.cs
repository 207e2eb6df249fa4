/*
 * Applies one automatic correction, picked by the command code, to the rule violation in the
 * active row of the review results grid. It then updates the grid row, the output and task list,
 * undo history and statistics. Execute works out the correction index, shows progress, suspends
 * grid updates and parsing, and hands the active row to TryCorrectRule. TryCorrectRule can also be
 * driven from a loop that passes a status form and counters by reference. Each correction runs
 * inside an undo context that is closed on success and aborted on failure. The checkoutPending
 * field is shared: Execute sets it and TryCorrectRule may clear it.
 */
using System;
using System.Windows.Forms;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;
using TalreLio.CodeItRight.Services;
using EnvDTE;

using TalreLio.CodeItRight.Sdk.Core.Exceptions;


namespace Singletons
{
	/// <summary>
	/// Command that applies the selected automatic correction to the active rule violation.
	/// </summary>
	internal class RulesCommand : CommandStatusHandler
	{
		#region Fields
		/// <summary>
		/// Format string whose {0} is filled with the installed application path when a save is
		/// cancelled and the user answers Yes.
		/// </summary>
		internal const string CheckoutFailedHelpLink = @"mk:@MSITStore:{0}Help\CodeIt.Right.chm::/Html/CheckoutFailed.htm";

		/// <summary>
		/// Exists only between BeginProgress and EndProgress, which nulls it afterwards.
		/// </summary>
		private ProgressScope dlg;
		/// <summary>
		/// Backing field for IsCorrecting; writing it directly skips the command status refresh
		/// that the property setter does.
		/// </summary>
		protected bool isCorrecting;
		/// <summary>
		/// Set true at the start of each Execute and cleared only when the user chooses to open the
		/// checkout help page; while still true, Execute reactivates the active IDE window after
		/// correcting.
		/// </summary>
		protected bool checkoutPending = false;
		#endregion

		#region Constructors

		public RulesCommand()
		{
		}

		public RulesCommand(uint correctionCode, IntPtr handle)
		{
			// The raw command code; Execute subtracts a fixed base from it to get a zero-based
			// correction index.
			rawCorrectionCode = correctionCode;
			contextHandle = handle;
		}

		#endregion

		#region Properties

		public bool IsCorrecting
		{
			get
			{
				return isCorrecting;
			}
			// Besides storing the flag, asks the review service to refresh command states; this is
			// silently skipped when that service is not registered.
			set
			{
				isCorrecting = value;
				CodeReviewService reviewService = (CodeReviewService)ServiceManager.Services.GetService(typeof(CodeReviewService));
				if (reviewService != null)
				{
					reviewService.UpdateCommandStatus();
				}
			}
		}

		#endregion

		#region Methods

		public override void Execute(IntPtr variantIn, IntPtr variantOut)
		{
			// The index is the offset of the command code from the base, so a code equal to the
			// base plus 2 selects the third correction option.
			uint correctionIndex = rawCorrectionCode - 12832u;
			// Started before the try so that the finally block can always end it.
			BeginProgress();
			CodeReviewService reviewService = (CodeReviewService)ServiceManager.Services.GetService(typeof(CodeReviewService));
			// True only while BeginUpdate has been called without a matching EndUpdate, so the
			// finally block ends the update exactly once if an exception skips the normal
			// EndUpdate.
			bool updateBegun = false;
			// Set through the property so command states refresh; the finally block resets it.
			IsCorrecting = true;
			try
			{
				try
				{
					// Reset for this run; TryCorrectRule clears it if the user opens the checkout
					// help page.
					checkoutPending = true;
					OutputViewService outputView = (OutputViewService)ServiceManager.Services.GetService(typeof(OutputViewService));
					// Cleared so that only messages from this correction appear in the output.
					outputView.Clear();
					if (reviewService != null)
					{
						reviewService.BeginUpdate();
						updateBegun = true;
						UltraGrid grid = reviewService.GetResultsGrid();
						AnalysisRequiredPanel resultsGrid = reviewService.GetResultsGrid();
						if (resultsGrid != null && resultsGrid.ActiveRow != null)
						{
							ICompilationUnitService compilationUnitService =
								(ICompilationUnitService)ServiceManager.Services.GetService(typeof(ICompilationUnitService));
							if (compilationUnitService != null)
							{
								// Background parsing is halted before the correction edits source.
								compilationUnitService.StopParsing(false, false);
							}

							IAmbienceAddInService addInService =
								(IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));

							UltraGridRow activeRow = resultsGrid.ActiveRow;
							if (activeRow == null)
							{
								// Early returns still run the finally block (end update, reset
								// IsCorrecting, send statistics, end progress), but they skip the
								// RefreshView call.
								return;
							}

							// Rows that are not bound to a rule object end the command here.
							IRule rule = activeRow.ListObject as IRule;
							if (rule == null)
							{
								return;
							}

							// Stored on the rule and passed back in as the option to apply.
							rule.SelectedCorrectionIndex = (int)correctionIndex;
							bool firstRun = false;
							int rulesCorrectioned = 0;
							int rulesSkipped = 0;
							int rulesTaskListEntries = 0;
							int rulesErrors = 0;
							// Single-row call: no status form, not loop mode, so failures appear
							// as notifications and the counters and firstRun are not read
							// afterwards.
							TryCorrectRule(rule.SelectedCorrectionIndex, grid, activeRow, rule, outputView, null, ref firstRun,
								ref rulesCorrectioned, ref rulesSkipped, ref rulesTaskListEntries, ref rulesErrors, false);

							// Each focus or refresh step below sits in its own try, so one failing
							// step doesn't stop the rest.
							if (checkoutPending)
							{
								try
								{
									addInService.ApplicationObject.ActiveWindow.Activate();
								}
								catch (Exception)
								{
								}
							}

							try
							{
								resultsGrid.Parent.FindForm().Activate();
							}
							catch (Exception)
							{
							}

							try
							{
								resultsGrid.Parent.TopLevelControl.Refresh();
							}
							catch (Exception)
							{
							}

							try
							{
								resultsGrid.Parent.Parent.Focus();
							}
							catch (Exception)
							{
							}

							resultsGrid.ActiveRow = null;
						}
					}

					// Cleared before EndUpdate so the finally block won't call it a second time.
					updateBegun = false;
					reviewService.EndUpdate();
					reviewService.RefreshView();
				}
				catch (InsufficientMemoryException)
				{
					// Memory exceptions propagate; any other exception goes to the
					// handled-exception service and is not rethrown.
					throw;
				}
				catch (OutOfMemoryException)
				{
					throw;
				}
				catch (Exception ex)
				{
					IHandledExceptionService handledExceptionService =
						(IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));

					handledExceptionService.HandledExceptionHandler(ex);
				}
			}
			finally
			{
				if (updateBegun)
				{
					reviewService.EndUpdate();
				}
				IsCorrecting = false;
				IStatisticsService statisticsService =
					(IStatisticsService)ServiceManager.Services.GetService(typeof(IStatisticsService));
				// Statistics are sent on every run, including early returns and failed
				// corrections.
				statisticsService.SendStatistics();
				EndProgress();
			}
		}

		/// <summary>
		/// Returns true only when the rule reports success and the undo context was not aborted. In
		/// loop mode it updates the caller's counters by reference, drives the status form's text
		/// and progress, and expects a non-null myStatusForm. Outside loop mode it shows failures
		/// as notifications or dialogs instead.
		/// </summary>
		protected bool TryCorrectRule(int ruleCorrectionOption, UltraGrid ultraGrid1,
			UltraGridRow row, IRule rule, OutputViewService outputView, CorrectionSession myStatusForm, ref bool firstRun,
			ref int rulesCorrectioned, ref int rulesSkipped, ref int rulesTaskListEntries, ref int rulesErrors,
			bool isInDoUntilLoop)
		{
			// Check for rule leve AutoCorrection.
			string errorMessage = String.Empty;

			// A corrected row is set to NoEdit further down, so a second attempt on it fails this
			// test and falls through to the bottom.
			if (row.Activation != Activation.NoEdit && rule != null && rule.Status == ActiveStatus.Enabled && rule.CanCorrect)
			{
				if (!row.IsGroupByRow)
				{
					string[] corrections = rule.AutoCorrectionOptions;
					if (corrections != null && corrections.Length > 0)
					{
						IUndoContextService undoService = (IUndoContextService)ServiceManager.Services.GetService(typeof(IUndoContextService));

						// In loop mode the rulesCorrectioned counter goes up before the outcome is
						// known, and the row is selected and activated so the grid follows
						// progress.
						if (isInDoUntilLoop)
						{
							rulesCorrectioned++;
							row.Selected = true;
							ultraGrid1.ActiveRow = row;
							string fileName = rule.GetFullFileName();
							if (fileName != null && fileName.Length > 0)
							{
								myStatusForm.UpdateMyStatusText(ComResultChecker.Truncate("Processing \"" + fileName + "\"", 50));
							}
							else
							{
								myStatusForm.UpdateMyStatusText();
							}
						}

						try
						{
							// Paired with Cleanup in the finally block, which runs on every exit,
							// including the early return below.
							rule.Deserialize();

							if (!rule.IsStyleCopRule)
							{
								// An invalid element means the code has changed since analysis;
								// this is reported and returns false before any undo context is
								// opened.
								if (rule.Element != null && !rule.Element.IsValid())
								{
									string message = "Correction failed: Code element context has changed, please run analysis again.";
									string outputMessage = String.Format(System.Globalization.CultureInfo.CurrentCulture,
										"Correction failed for rule ‘{0}’: Code element context has changed, please run analysis again.\n\n",
										rule.Title);

									outputView.AddRowToTaskList("User", "User", outputMessage,
										vsTaskPriority.vsTaskPriorityHigh, vsTaskIcon.vsTaskIconCompile, String.Empty, 0);
									outputView.AddRow(outputMessage);

									// Set flags and status to declare as a corection failure
									if (row.Cells != null)
									{
										try
										{
											row.Cells["CorrectButton"].Activation = Activation.NoEdit;
										}
										catch (Exception ex)
										{
										}
									}

									if (isInDoUntilLoop == false)
									{
										MessageService msgBox = (MessageService)ServiceManager.Services.GetService(typeof(MessageService));
										msgBox.ShowGrowlError(message);
									}
									else
									{
										rulesErrors++;
									}

									if (isInDoUntilLoop && myStatusForm != null)
									{
										myStatusForm.SetMyProgress(Mode.Tertiary);
									}

									return false;
								}
							}

							// The first correction attempted in a loop shows the status form and
							// pumps messages so it can paint; firstRun is by reference, so this
							// happens only once per loop.
							if (isInDoUntilLoop && !firstRun)
							{
								firstRun = true;

								if (myStatusForm != null)
								{
									myStatusForm.SetStatusVisible();
								}

								Application.DoEvents();
							}

							// Naming regions are captured before the edit so that, on success, the
							// file they belong to can be queued for re-review.
							RegionCollection currentRegions = InstantReviewWorkersPool.GetInstance().GetNamingRegions(rule);

							try
							{
								// From here every path either closes or aborts this undo context.
								undoService.OpenUndoContext("CodeIt.Right correct for rule: " + rule.Name, true);

								bool success = false;
								try
								{
									success = rule.Correct(ruleCorrectionOption);
									if (success == true)
									{

										if (currentRegions != null)
										{
											IProjectFileInfo projectItem;
											IRegionInfo regionInfo;
											rule.ResolveElementLocation(out projectItem, out regionInfo);
											if (projectItem != null)
											{
												InstantReviewWorkersPool.GetInstance().QueueRegion(projectItem.FullName, currentRegions);
											}
										}
										MarkerAdornmentManager.Instance().OnStateChanged();
									}
								}
								catch (CirCorrectException exCirCorrect)
								{
									success = false;
									errorMessage = exCirCorrect.Message;
									string detailsMsg = "Correction failed: " + errorMessage;
									string outputMessage = String.Format(System.Globalization.CultureInfo.CurrentCulture,
										"Correction failed for rule ‘{0}’: " + errorMessage, rule.Title);
									// For example, a message containing that phrase produces
									// "Correction failed: …, please run analysis again." as the
									// notification text.
									if (errorMessage.Contains("Code element context has changed"))
									{
										detailsMsg = detailsMsg + ", please run analysis again.";
										outputMessage = outputMessage + ", please run analysis again.";
									}

									// Aborting here makes IsAborted true below, so this failure
									// takes the aborted branch and records no rule statistics.
									undoService.AbortUndoContext();

									outputView.AddRowToTaskList("User", "User", outputMessage,
										vsTaskPriority.vsTaskPriorityHigh, vsTaskIcon.vsTaskIconCompile, String.Empty, 0);
									outputView.AddRow(outputMessage);

									if (isInDoUntilLoop == false)
									{
										MessageService msgBox = (MessageService)ServiceManager.Services.GetService(typeof(MessageService));
										msgBox.ShowGrowlError(detailsMsg);
									}
								}
								catch (SaveCanceledException exSaveCancelled)
								{
									success = false;
									errorMessage = exSaveCancelled.Message;

									// The undo context is not aborted here; with success false,
									// the failure branch below aborts it and records statistics.
									if (isInDoUntilLoop == false)
									{
										DialogResult dr = MessageBoxHelper.ShowCheckoutFailedMessageBox(exSaveCancelled.Message);
										if (dr == DialogResult.Yes)
										{
											checkoutPending = false;
											ResourceService resourceService = (ResourceService)ServiceManager.Services.GetService(typeof(ResourceService));
											resourceService.Resource().OpenBrowser(String.Format(CheckoutFailedHelpLink, FileUtilityService.InstalledAppPath));
										}
									}
								}
								catch (Exception exSource)
								{
									success = false;
									errorMessage = exSource.Message;
								}

								if (!undoService.IsAborted)
								{
									IProject project = GetRuleProject(rule);
									// Falls back to a single space when the project or its
									// solution is unknown.
									string slnName = project != null && project.Solution != null ? project.Solution.Name : " ";

									if (success == true)
									{
										// Marks the row as corrected and blocks re-correction at
										// the check above.
										row.Activation = Activation.NoEdit;

										if (row.Cells != null)
										{
											try
											{
												row.Cells["CanCorrect"].Activation = Activation.NoEdit;
												row.Cells["CanCorrect"].Value = false;
											}
											catch (Exception ex)
											{
											}
										}

										try
										{
											// Strikes through the row text, while the
											// correct-button cell is kept un-struck just after.
											row.Appearance.FontData.Strikeout = DefaultableBoolean.True;
										}
										catch (Exception ex)
										{
										}

										if (row.Cells != null)
										{
											try
											{
												row.Cells["CorrectButton"].Appearance.FontData.Strikeout = DefaultableBoolean.False;
											}
											catch (Exception ex)
											{
											}
										}


										CodeReviewService reviewService = (CodeReviewService)ServiceManager.Services.GetService(typeof(CodeReviewService));
										if (reviewService != null)
										{
											reviewService.RefreshRuleGridRowForCorrect(rule);
										}

										CommandHost host = null;
										try
										{
											// The host is assumed to sit four parents up; if the
											// cast fails, the grid-level undo unit is silently
											// skipped.
											host = (CommandHost)ultraGrid1.Parent.Parent.Parent.Parent;

											host.GetUndoManager().Add(new CorrectionRowUndoUnit(row));
										}
										catch (Exception ex)
										{
											// ignore exceptions in this method.
										}

										undoService.CloseUndoContext();

										// In loop mode a success increments rulesSkipped; a single
										// correction resubscribes document markers instead.
										if (isInDoUntilLoop)
										{
											rulesSkipped++;
										}
										else
										{
											DocumentMarkerService autoSerializationService =
												(DocumentMarkerService)ServiceManager.Services.GetService(typeof(DocumentMarkerService));

											autoSerializationService.SubscribeDocuments();
										}

										IStatisticsService statisticsService = (IStatisticsService)ServiceManager.Services.GetService(typeof(IStatisticsService));

										// The argument pattern 0,1,0 here versus 0,0,1 in the
										// failure branch separates success from failure for this
										// rule ID.
										statisticsService.UpdateRuleStatistics(rule.ID, 0, 1, 0, slnName);

										IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));

										parserService.DisposeClassBaseClasses();

										if (isInDoUntilLoop && myStatusForm != null)
										{
											myStatusForm.SetMyProgress(Mode.Primary);
										}

										return true;
									}
									else
									{
										// Guarantees a non-empty message for the progress report
										// in loop mode.
										if ((errorMessage == null) || (errorMessage.Length == 0))
										{
											errorMessage = "Operation failed";
										}

										undoService.AbortUndoContext();

										if (isInDoUntilLoop)
										{
											rulesTaskListEntries++;
										}

										IStatisticsService statisticsService = (IStatisticsService)ServiceManager.Services.GetService(typeof(IStatisticsService));

										statisticsService.UpdateRuleStatistics(rule.ID, 0, 0, 1, slnName);
									}
								}
								else
								{
									if ((errorMessage == null) || errorMessage.Length == 0)
									{
										errorMessage = "Undo context was aborted";
									}

									if (isInDoUntilLoop)
									{
										rulesTaskListEntries++;
									}
								}
							}
							catch (ArgumentOutOfRangeException exOutOfRange)
							{
								errorMessage = exOutOfRange.Message;

								// Newlines become ", " so the error stays on one output line.
								string sMessage = exOutOfRange.Message.Replace(Environment.NewLine, ", ");
								outputView.AddRow(String.Format(System.Globalization.CultureInfo.CurrentCulture,
									"\n  error: {0} : {1}", rule.File != null ? rule.File : String.Empty, sMessage));

								undoService.AbortUndoContext();

								if (isInDoUntilLoop)
								{
									rulesTaskListEntries++;
								}
							}
							catch (NotImplementedException notImplemented)
							{
								errorMessage = notImplemented.Message;

								IMessageService messageService = (IMessageService)ServiceManager.Services.GetService(typeof(IMessageService));

								if (messageService != null)
								{
									// A correction without an implementation only shows a notice,
									// and the context is aborted.
									messageService.ShowExclamation("To be added.", TalreLio.Core.Constants.ApplicationShortName);
								}

								undoService.AbortUndoContext();

								if (isInDoUntilLoop)
								{
									rulesTaskListEntries++;
								}
							}
							catch (OutOfMemoryException)
							{
								// Memory exhaustion propagates; other exceptions are reported and
								// absorbed.
								throw;
							}
							catch (Exception ex)
							{
								errorMessage = ex.Message;

								// report unexpected exceptions
								IHandledExceptionService handledExceptionService =
									(IHandledExceptionService) ServiceManager.Services.GetService(typeof (IHandledExceptionService));

								handledExceptionService.HandledExceptionHandler(ex);

								if (isInDoUntilLoop)
								{
									outputView.AddRow(String.Format(System.Globalization.CultureInfo.CurrentCulture,
										"\n  error: {0} : {1}", rule.File != null ? rule.File : String.Empty, ex.Message));
									rulesTaskListEntries++;
								}

								undoService.AbortUndoContext();
							}

							// Reached by every failure that did not return early, and reports the
							// error text as secondary progress.
							if (isInDoUntilLoop)
							{
								myStatusForm.SetMyProgress(Mode.Secondary, errorMessage);
							}
						}
						finally
						{
							rule.Cleanup();
						}

						// Reached by every attempted correction that did not return true.
						return false;
					}
				}
			}

			// Rules that are ineligible still advance the loop's progress, as tertiary; here only
			// null is checked, while the earlier status update also skips empty names.
			if (isInDoUntilLoop)
			{
				string fileName = rule.GetFullFileName();
				if (fileName != null)
				{
					myStatusForm.UpdateMyStatusText(ComResultChecker.Truncate("Processing \"" + fileName + "\"", 50));
				}
				else
				{
					myStatusForm.UpdateMyStatusText();
				}
				myStatusForm.SetMyProgress(Mode.Tertiary);
			}

			return false;
		}

		protected void BeginProgress()
		{
			// A fresh scope for each run, so BeginProgress must precede EndProgress.
			dlg = new ProgressScope();
			dlg.BeginProgress();
		}

		protected void EndProgress()
		{
			dlg.EndProgress();
			dlg = null;
		}

		internal static IProject GetRuleProject(IRule rule)
		{
			// Returns null when the rule has no project name or no solution is open.
			string projectName = rule.Project;
			if (projectName != null && projectName.Length > 0)
			{
				IProjectService projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
				ISolution sol = projectService.CurrentOpenSolution;
				if (sol != null)
				{
					return sol.GetProjectByProjectName(projectName);
				}
			}
			return null;
		}
		#endregion
	}
}
