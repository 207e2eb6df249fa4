/*
 * Three grid event overrides set up and update each row's correction cells in a violations grid:
 * the correction drop-down, the CanCorrect checkbox and the Correct button. OnInitializeRow fills
 * the row's correction value list through PopulateCorrectionList and picks the cell style from its
 * item count. It also hides rows whose File text is empty and sets the button from the
 * AllowBatchCorrectionAction property and the analyze service's empty-solution flag.
 * OnCellActivate and OnCellValueChanged apply the same button rule again, and both set
 * IsRefreshSuppressed on the violation grid service. While IsRefreshing is set, OnCellActivate
 * neither recomputes correction state nor calls its base handler.
 */
using System;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;

namespace Analysis
{
	/// <summary>
	/// Grid listing the rule violations and their corrections.
	/// </summary>
	internal sealed partial class AnalysisGridPanel : RuleGridBase
	{
		#region initialize row

		/// <summary>
		/// Initialize Row
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		protected override void OnInitializeRow(object sender, InitializeRowEventArgs e)
		{
			// While suppressEvents is set, the row is left untouched and the base handler is not
			// called either.
			if (suppressEvents)
				return;

			try
			{
				if (e.Row != null)
				{
					UltraGridRow row = e.Row;
					ColumnsCollection columns = row.Band.Columns;
					IRule rule = row.ListObject as IRule;

					#region check columns
					// The column checks below only log; a missing column does not stop the method,
					// because each later step tests its column with Exists before using it.
					IHandledExceptionService handExcService = (IHandledExceptionService)ServiceManager.Services.GetService(
						typeof(IHandledExceptionService));
					bool showRowValues = false;

					if (!columns.Exists("SelectedCorrectionIndex"))
					{
						showRowValues = true;
						handExcService.LogHandler("Initialize row: row.Cells[\"SelectedCorrectionIndex\"]: " + columns.Exists("SelectedCorrectionIndex"));
					}
					if (!columns.Exists("CorrectButton"))
					{
						showRowValues = true;
						handExcService.LogHandler("Initialize row: row.Cells[\"CorrectButton\"]: " + columns.Exists("CorrectButton"));
					}
					if (!columns.Exists("CanCorrect"))
					{
						showRowValues = true;
						handExcService.LogHandler("Initialize row: row.Cells[\"CanCorrect\"]: " + columns.Exists("CanCorrect"));
					}

					if (showRowValues)
					{
						// Logs every cell's column key so that the log shows which columns the
						// band actually has.
						for (int i = 0; i < row.Cells.Count; i++)
						{
							handExcService.LogHandler("Initialize row: Column " + i + " : " + row.Cells[i].Column.Key);
						}
					}
					#endregion

					try
					{
						#region SelectedCorrectionIndex
						// Get valuelist
						ValueList valueList = null;
						if (columns.Exists("SelectedCorrectionIndex"))
						{
							valueList = row.Cells["SelectedCorrectionIndex"].ValueList as ValueList;
							// The list is passed by ref, so PopulateCorrectionList may replace it;
							// if the column is absent, valueList stays null and none of the three
							// branches below runs.
							PopulateCorrectionList(ref valueList, rule);
						}
						// The item count picks the cell's behaviour: two or more items make an
						// editable drop-down, one makes a read-only cell, and zero gets a
						// placeholder.
						if (valueList != null && valueList.ValueListItems.Count > 1)
						{
							// List
							row.Cells["SelectedCorrectionIndex"].ValueList = valueList;
							row.Cells["SelectedCorrectionIndex"].Style = ColumnStyle.DropDownList;
							row.Cells["SelectedCorrectionIndex"].Activation = Activation.AllowEdit;
						}
						else if (valueList != null && valueList.ValueListItems.Count == 1)
						{
							//ValueList with only one Action.
							row.Cells["SelectedCorrectionIndex"].ValueList = valueList;
							// The test is on the item's ToString text; a lone "None" item means no
							// correction exists, so CanCorrect is forced off and disabled.
							if (valueList.ValueListItems[0].ToString() == "None")
							{
								// No Correction.
								if (columns.Exists("CanCorrect"))
								{
									row.Cells["CanCorrect"].Activation = Activation.Disabled;
									row.Cells["CanCorrect"].Value = false;
								}
							}
							row.Cells["SelectedCorrectionIndex"].Style = ColumnStyle.Edit;
							row.Cells["SelectedCorrectionIndex"].Activation = Activation.NoEdit;
						}
						else if (valueList != null && valueList.ValueListItems.Count == 0)
						{
							// No Action at all
							ValueListItem valueListItem = valueList.ValueListItems.Add(0, " ");
							// A blank item with data value 0 was just added so that the cell has
							// something to show, and the rule's index is set to 0 to match it.
							row.Cells["SelectedCorrectionIndex"].ValueList = valueList;
							if (rule != null)
							{
								rule.SelectedCorrectionIndex = 0;
							}
							if (columns.Exists("CanCorrect"))
							{
								row.Cells["CanCorrect"].Activation = Activation.Disabled;
								row.Cells["CanCorrect"].Value = false;
							}
							row.Cells["SelectedCorrectionIndex"].Style = ColumnStyle.Edit;
							row.Cells["SelectedCorrectionIndex"].Activation = Activation.NoEdit;
						}
						#endregion

						#region File
						if (columns.Exists("File"))
						{
							UltraGridColumn column = columns["File"];
							// A row with empty File display text has no source file, so it is
							// disabled and hidden.
							string file = row.GetCellText(column);

							if (file.Length == 0)
							{
								//There is no file.
								row.Activation = Activation.Disabled;
								if (columns.Exists("CanCorrect"))
								{
									row.Cells["CanCorrect"].Activation = Activation.Disabled;
								}
								row.Hidden = true;
							}
							else
							{
								// The row is explicitly unhidden so that one reinitialized after
								// gaining a file shows again.
								row.Hidden = false;
							}
						}
						#endregion

						if (columns.Exists("CorrectButton"))
						{
							// IsRefreshing stays true while the button cells are written and is
							// reset in finally even if a write throws; OnCellActivate checks this
							// flag.
							IsRefreshing = true;
							try
							{
								row.Cells["CorrectButton"].Value = "Correct";
								if (columns.Exists("CanCorrect"))
								{
									UltraGridColumn column = columns["CanCorrect"];
									IPropertyService service =
										(IPropertyService)ServiceManager.Services.GetService(
										typeof(IPropertyService));
									// If the property is not set, it defaults to false, which
									// leaves both CanCorrect and the button alone.
									bool showCorrectButton = service.GetProperty("AllowBatchCorrectionAction", false);

									if (showCorrectButton)
									{
										// CanCorrect is only ever turned on here, never off, and
										// only when batch correction is allowed and the rule
										// reports that it can correct.
										if (rule.CanCorrect)
										{
											row.Cells["CanCorrect"].Value = true;
										}
									}

									// The cast requires the CanCorrect cell to hold a bool; the
									// button is disabled only when batch correction is allowed.
									if (!(bool)row.GetCellValue(column))
									{
										if (showCorrectButton)
											row.Cells["CorrectButton"].Activation = Activation.Disabled;
									}
								}
								AnalyzeService analyzeService = (AnalyzeService)ServiceManager.Services.GetService(
									typeof(AnalyzeService));
								if (analyzeService != null)
								{
									// An empty solution disables the button whatever CanCorrect
									// holds.
									if (analyzeService.IsEmptySolution)
									{
										row.Cells["CorrectButton"].Activation = Activation.Disabled;
									}
								}
							}
							finally
							{
								IsRefreshing = false;
							}
						}
					}
					catch (ArgumentException)
					{
						// The rethrown ArgumentException is still caught by the outer handler, so
						// it is logged like any other exception and base.OnInitializeRow is
						// skipped.
						throw;
					}
				}
				// The base handler runs even when e.Row is null, but not after an exception.
				base.OnInitializeRow(sender, e);
			}
			catch (Exception ex)
			{
				IHandledExceptionService service = (IHandledExceptionService)ServiceManager
					.Services.GetService(typeof(IHandledExceptionService));
				service.LogExceptionHandler(ex);
			}
		}

		#endregion

		#region cell activate

		/// <summary>
		/// Cell activated.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		protected override void OnCellActivate(object sender, CellEventArgs e)
		{
			try
			{
				try
				{
					ViolationViewGridService gridService = (ViolationViewGridService)ServiceManager.Services
						.GetService(typeof(ViolationViewGridService));
					// Grid refresh is suppressed while activation adjusts cells; the flag is not
					// reset in this method.
					if (gridService != null)
						gridService.IsRefreshSuppressed = true;

					if (e.Cell != null)
					{
						UltraGridRow row = e.Cell.Row;
						// A null CanCorrect value falls to the else branch and is treated like
						// true.
						if (row.Cells["CanCorrect"].Value != null
							&& !((bool)row.Cells["CanCorrect"].Value))
						{
							IPropertyService service =
								(IPropertyService)ServiceManager.Services.GetService(
								typeof(IPropertyService));
							bool showCorrectButton = service.GetProperty("AllowBatchCorrectionAction", false);

							if (showCorrectButton)
							{
								row.Cells["CorrectButton"].Activation = Activation.Disabled;
							}
						}
						else
						{
							AnalyzeService analyzeService = (AnalyzeService)ServiceManager.Services.GetService(
								typeof(AnalyzeService));
							if (analyzeService != null)
							{
								if (!analyzeService.IsEmptySolution)
								{
									// The button moves from Disabled back to NoEdit only for a
									// non-empty solution; otherwise its activation is left as it
									// was.
									row.Cells["CorrectButton"].Activation = Activation.NoEdit;
								}
							}
						}
					}

					if (!IsRefreshing)
					{
						// If the command found under this ID is a CorrectAllCommand that is
						// currently correcting, the method returns early, but the finally block
						// still calls the base handler.
						uint commandId = 8738;
						CommandRegistryService commandService = (CommandRegistryService)ServiceManager.Services
							.GetService(typeof(CommandRegistryService));

						CorrectAllCommand correctAll = commandService.FindCommand(commandId) as CorrectAllCommand;

						if (correctAll != null && correctAll.IsCorrecting())
							return;

						// Correction state is recomputed on every activation outside a refresh.
						ComputeCorrectionState();

						if (e.Cell != null && e.Cell.Column != null)
						{
							// Only activating a cell in the CanCorrect column refreshes the
							// violation list.
							if (e.Cell.Column.Key == "CanCorrect" && gridService != null)
							{
								gridService.RefreshViolations();
							}
						}
					}
				}
				catch (Exception ex)
				{
					IHandledExceptionService service = (IHandledExceptionService)ServiceManager
						.Services.GetService(typeof(IHandledExceptionService));
					service.LogExceptionHandler(ex);
				}
			}
			finally
			{
				if (!IsRefreshing)
				{
					// During a refresh the base activation handler is skipped entirely.
					base.OnCellActivate(sender, e);
				}
			}
		}

		#endregion

		#region cell value changed

		/// <summary>
		/// Cell value changed.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		protected override void OnCellValueChanged(object sender, CellEventArgs e)
		{
			UltraGridCell cellAfter = e.Cell;

			// Unbound columns, such as the button column, skip straight to the base handler.
			if (cellAfter.Column.IsBound)
			{
				ViolationViewGridService gridService = (ViolationViewGridService)ServiceManager.Services.GetService(
					typeof(ViolationViewGridService));
				gridService.IsRefreshSuppressed = true;

				Update();
				UltraGridRow row = cellAfter.Row;
				// This applies the same button rule as OnCellActivate after a bound cell has been
				// edited.
				if ((bool)row.Cells["CanCorrect"].Value == false)
				{
					IPropertyService service =
						(IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
					bool showCorrectButton = service.GetProperty("AllowBatchCorrectionAction", false);
					if (showCorrectButton)
						row.Cells["CorrectButton"].Activation = Activation.Disabled;
				}
				else
				{
					AnalyzeService analyzeService = (AnalyzeService)ServiceManager.Services.GetService(
						typeof(AnalyzeService));
					if (analyzeService != null)
					{
						if (!analyzeService.IsEmptySolution)
						{
							row.Cells["CorrectButton"].Activation = Activation.NoEdit;
						}
					}
				}
			}

			// The base handler runs for every value change, bound or not.
			base.OnCellValueChanged(sender, e);
		}
		#endregion
	}
}
