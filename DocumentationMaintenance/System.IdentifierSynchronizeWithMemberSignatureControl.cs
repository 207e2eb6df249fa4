namespace DocumentationMaintenance
{
	#region Using Directives

	// system
	using Singletons;
	using System;
	using System.Collections.Generic;
	using System.Drawing;
	using System.Windows.Forms;

	// TalreLioCore
	using TalreLio.Core.ExceptionHandling;
	using TalreLio.Core.Services;
	using TalreLio.Core.Utils;

	// GhostDocCodeObjectModelReflection
	using TalreLio.CodeObjectModel.Reflection;

	// GhostDocGui
	using TalreLio.GhostDoc;
	using TalreLio.GhostDoc.DocumentationMaintenance;
	using TalreLio.GhostDoc.Gui;

	// Infragistics4.Win
	using Infragistics.Win;
	using Infragistics.Win.UltraWinGrid;

	// EnvDTE
	using EnvDTE;

	#endregion Using Directives

	/// <summary>
	/// Provides a user control of "Synchronize with member signature" for the GhostDoc DocumentationMaintenance gui.
	/// </summary>
	internal partial class DocumentationMaintenancePanel2 : UserControl
	{
		#region Private Methods

		/// <summary>
		/// Handles the InitializeRow event of the grid control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="Infragistics.Win.UltraWinGrid.InitializeRowEventArgs"/> instance containing the event data.</param>
		private void GridInitializeRow(object sender, Infragistics.Win.UltraWinGrid.InitializeRowEventArgs e)
		{
			UltraGridRow row = e.Row;

			if (row != null)
			{
				// The grid may have no SyncButton column. A failure on an individual cell is
				// ignored so that row initialization goes on.
				if (row.Band.Columns.Exists("SyncButton"))
				{
					try
					{
						row.Cells["SyncButton"].Value = "Sync";
						// Button cells start disabled and transparent, labelled "Sync".
						row.Cells["SyncButton"].Activation = Activation.Disabled;
						row.Cells["SyncButton"].Appearance.BackColorAlpha = Alpha.Transparent;
					}
					catch (Exception)
					{
					}
				}
			}
		}

		/// <summary>
		/// Handles the AfterSelectChange event of the grid control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="Infragistics.Win.UltraWinGrid.AfterSelectChangeEventArgs"/> instance containing the event data.</param>
		private void GridAfterSelectChange(object sender, Infragistics.Win.UltraWinGrid.AfterSelectChangeEventArgs e)
		{
			if (tertiaryGrid.Selected != null)
			{
				if (tertiaryGrid.Selected.Rows != null)
				{
					// The button caption shows how many rows are selected.
					this.SetButtonText(this.moveDownButton, "Sync", tertiaryGrid.Selected.Rows.Count);
					this.OpenSelectedItemSource(this, EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Handles the cell click event of the sync button column.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="Infragistics.Win.UltraWinGrid.CellEventArgs"/> instance containing the event data.</param>
		private void SyncButtonCellClick(object sender, Infragistics.Win.UltraWinGrid.CellEventArgs e)
		{
			// The cursor is restored in finally, even when the sync throws.
			Cursor.Current = Cursors.WaitCursor;

			try
			{
				UltraGridCell cell = e.Cell;
				cell.Activation = Activation.NoEdit;
				// Pumps pending messages so the cell's NoEdit state can be shown before the
				// synchronous sync runs.
				System.Windows.Forms.Application.DoEvents();

				if (cell != null)
				{
					UltraGridRow row = cell.Row;

					if (row != null)
					{
						this.moveDownButton.Visible = false;
						List<DocumentationMaintenanceItem> tempItems = new List<DocumentationMaintenanceItem>();
						tempItems.Add(row.ListObject as DocumentationMaintenanceItem);
						this.SyncWithMemberSignature(tempItems, null);
						// The tab caption is refreshed after syncing, so it counts only the rows
						// left.
						this.SetTabText(this.tabControl.Tabs[2], "Synchronize with member signature", tertiaryGrid.Rows.Count);
					}
				}
			}
			catch (Exception ex)
			{
				// The handler name is prefixed so the log shows where the failure occurred.
				UnhandledExceptionManager.LogExceptionHandler("SyncWithMemberSignatureUltraGrid_ClickCellButton: ", ex);
			}
			finally
			{
				Cursor.Current = Cursors.Default;
			}
		}

		/// <summary>
		/// Opens the source of the grid item under the mouse pointer.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
		private void OpenSelectedItemSource(object sender, EventArgs e)
		{
			// The row comes from the pointer position, not from the grid selection. If no row lies
			// under the pointer, nothing is opened.
			Point point = Control.MousePosition;
			point = this.tertiaryGrid.PointToClient(point);
			UIElement element = this.tertiaryGrid.DisplayLayout.UIElement.ElementFromPoint(point);

			if (element != null)
			{
				UltraGridRow row = element.GetContext(typeof(UltraGridRow)) as UltraGridRow;

				if (row != null)
				{
					DocumentationMaintenanceItem item = row.ListObject as DocumentationMaintenanceItem;

					if (item != null)
					{
						IProjectFile projectFile = item.GetProjectFile();

						// The file is opened only when it has no text view yet. Positioning at the
						// item's line and column always follows.
						if (TextViewUtilities.GetTextView(projectFile) == null)
						{
							((IAmbienceAddInService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(IAmbienceAddInService))).OpenFileInActiveDocument(projectFile.FullName);
						}

						OpenFileAtPosition(projectFile.FullName, item.Line, item.Column);
					}
				}
			}
		}

		/// <summary>
		/// Handles the Load event of the control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
		private void OnControlLoad(object sender, EventArgs e)
		{
			// Lets pending messages be processed before the first scan blocks the UI thread.
			System.Windows.Forms.Application.DoEvents();
			this.RefreshButtonClick(this, EventArgs.Empty);
		}

		#region Main "Synchronize with member signature" Logic

		/// <summary>
		/// Handles the Click event of the refresh button.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
		private void RefreshButtonClick(object sender, EventArgs e)
		{
			IStatusBarService statusBar = (IStatusBarService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(IStatusBarService));

			try
			{
				Cursor.Current = Cursors.WaitCursor;
				statusBar.Message = "Documentation Maintenance: Synchronize with member signature...";
				statusBar.Animate(true, EnvDTE.vsStatusAnimation.vsStatusAnimationFind);
				RuleService ruleService = (RuleService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(RuleService));

				if (ruleService != null)
				{
					const uint CommandId = 8232;
					// The command is looked up by id. If it is absent or of another type, no scan
					// runs, but the button states are still updated.
					SyncWithMemberSignatureCommand command = ruleService.FindItem(CommandId) as SyncWithMemberSignatureCommand;

					if (command != null)
					{
						// The scope is cast straight from the combo index, so the combo entries
						// must stay in the same order as the RunState values.
						command.SetScope((RunState)this.propertyFilterEditor.SelectedIndex);
						command.HandleCommand(IntPtr.Zero, IntPtr.Zero);
					}
				}
			}
			catch (Exception ex)
			{
				UnhandledExceptionManager.LogExceptionHandler("SyncWithMemberSignatureRefreshUltraButton_Click: ", ex);
			}
			finally
			{
				statusBar.Animate(false, EnvDTE.vsStatusAnimation.vsStatusAnimationFind);
				statusBar.Message = string.Empty;
				Cursor.Current = Cursors.Default;
			}

			// update the button states
			this.UpdateButtonStates();
		}

		/// <summary>
		/// Handles the Click event of the sync button.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
		private void SyncButtonClick(object sender, EventArgs e)
		{
			this.moveDownButton.Visible = false;

			// An empty selection only warns and syncs nothing. The sync button is hidden either
			// way.
			if (tertiaryGrid.Selected == null || tertiaryGrid.Selected.Rows == null || tertiaryGrid.Selected.Rows.Count == 0)
			{
				GrowlMessageService messageService = TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(GrowlMessageService)) as GrowlMessageService;

				if (messageService != null)
				{
					messageService.ShowWarningMessage("No line item selected.");
				}

				return;
			}

			List<DocumentationMaintenanceItem> tempItems = new List<DocumentationMaintenanceItem>(tertiaryGrid.Selected.Rows.Count);

			foreach (UltraGridRow row in tertiaryGrid.Selected.Rows)
			{
				// Rows whose list object is not a maintenance item are skipped, so the list can be
				// shorter than the selection.
				DocumentationMaintenanceItem item = row.ListObject as DocumentationMaintenanceItem;

				if (item != null)
				{
					tempItems.Add(item);
				}
			}

			UltraGridRow nextSelectRow = null;
			// The anchor is the last selected row. The next row after it is chosen, else the one
			// before it. If that row is itself selected, the first row is tried, and if that is
			// selected too, nothing is chosen. Example: with rows 0 to 4 and rows 3 and 4
			// selected, row 5 does not exist, so row 3 is tried, which is selected, so row 0 is
			// chosen.
			UltraGridRow currentSelectRow = tertiaryGrid.Selected.Rows[tertiaryGrid.Selected.Rows.Count - 1];

			if (currentSelectRow != null)
			{
				int selectedRowIndex = currentSelectRow.Index;

				if (tertiaryGrid.Rows.Count > selectedRowIndex + 1)
				{
					nextSelectRow = tertiaryGrid.Rows[selectedRowIndex + 1];
				}
				else if (selectedRowIndex > 0)
				{
					nextSelectRow = tertiaryGrid.Rows[selectedRowIndex - 1];
				}

				if (nextSelectRow != null)
				{
					if (nextSelectRow.Selected)
					{
						if (tertiaryGrid.Rows.Count > 0)
						{
							nextSelectRow = tertiaryGrid.Rows[0];
						}
					}
				}

				if (nextSelectRow != null)
				{
					if (nextSelectRow.Selected)
					{
						nextSelectRow = null;
					}
				}
			}

			// synchronize the selected items
			this.SyncWithMemberSignature(tempItems, nextSelectRow);
			// The tab caption counts rows after the sync.
			this.SetTabText(this.tabControl.Tabs[2], "Synchronize with member signature", tertiaryGrid.Rows.Count);
		}

		/// <summary>
		/// Handles the LinkClicked event of the template library link.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.Windows.Forms.LinkLabelLinkClickedEventArgs"/> instance containing the event data.</param>
		private void TemplateLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			IPackageService packageService = (IPackageService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(IPackageService));

			if (packageService != null)
			{
				if (packageService.ServiceProvider != null)
				{
					RuleConfigurationFile rule = ((VsPackage)packageService.ServiceProvider).RuleConfigurationFile;

					if (rule != null)
					{
						RuleConfiguration tempRule = new RuleConfiguration();
						tempRule.Load(rule.FilePath);
						SelectTemplateForm templateSelectionForm = new SelectTemplateForm(tempRule, this.statusText);

						try
						{
							// When no application object is available, the dialog is shown without
							// an owner window.
							WinWrapper window = null;
							AmbienceAddInService service = (AmbienceAddInService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(AmbienceAddInService));

							if (service != null)
							{
								if (service.ApplicationObject != null)
								{
									window = new WinWrapper();
									window.applicationObject = service.ApplicationObject;
								}
							}

							if (templateSelectionForm.ShowDialog(window) == DialogResult.OK)
							{
								if (tempRule != null)
								{
									// The chosen path is kept in statusText and stored under the
									// SyncWithMemberSignatureTemplateLibraryFilePath property.
									this.statusText = templateSelectionForm.FileName;
									string libraryName = SelectTemplateForm.GetLibraryName(this.statusText);

									if (string.IsNullOrEmpty(libraryName))
									{
										// An empty library name is shown as "{Current}".
										this.helpLink.Text = "{Current}";
									}
									else
									{
										this.helpLink.Text = libraryName;
									}

									((IPropertyService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(IPropertyService))).SetProperty("SyncWithMemberSignatureTemplateLibraryFilePath", this.statusText);
								}
							}
						}
						finally
						{
							if (templateSelectionForm != null)
							{
								templateSelectionForm.Dispose();
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Handles the ValueChanged event of the scope combo editor.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
		private void ScopeComboValueChanged(object sender, EventArgs e)
		{
			Infragistics.Win.UltraWinGrid.UltraGridBand tmpBand = this.tertiaryGrid.DisplayLayout.Bands[0];
			// Sort columns are cleared first so that groupings from an earlier choice do not
			// accumulate.
			tmpBand.SortedColumns.Clear();

			switch (this.optionsComboEditor.SelectedIndex)
			{
				// Index 0 groups by project, then by file. Index 1 groups by project only, index 2
				// by file only, and 3 or any other index gives a flat list.
				case 0:
					// The arguments are ascending order, grouped by this column.
					tmpBand.SortedColumns.Add("Project", false, true);
					tmpBand.SortedColumns.Add("File", false, true);
					break;

				case 1:
					tmpBand.SortedColumns.Add("Project", false, true);
					break;

				case 2:
					tmpBand.SortedColumns.Add("File", false, true);
					break;

				case 3:
				default:
					break;
			}

			// Regrouping creates new group rows, which are expanded here, including nested levels.
			this.tertiaryGrid.Rows.ExpandAll(true);
		}

		/// <summary>
		/// Handles the Elapsed event of the refresh timer.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.Timers.ElapsedEventArgs"/> instance containing the event data.</param>
		private void RefreshTimerElapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			// Failures are logged through the handled-exception service, not rethrown.
			try
			{
				if (this.refreshTimer != null)
				{
					// The timer is stopped first, so each start yields one refresh.
					this.refreshTimer.Stop();
				}

				// The cache is cleared before open documents are refreshed, so the refresh starts
				// from an empty cache.
				DocumentationMaintenanceWorkersPool.Instance().ClearCache();
				RunningDocumentTablesEventHandler.Instance.RefreshOpenDocuments(false, true);
			}
			catch (Exception ex)
			{
				IHandledExceptionService handledExceptionService = (IHandledExceptionService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(IHandledExceptionService));

				if (handledExceptionService != null)
				{
					handledExceptionService.LogExceptionHandler(ex);
				}
			}
		}

		#endregion Main "Synchronize with member signature" Logic

		#endregion Private Methods
	}
}
