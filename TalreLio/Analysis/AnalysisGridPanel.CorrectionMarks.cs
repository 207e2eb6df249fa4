/*
 * Sets or clears the "CanCorrect" cell on rule-violation rows of the analysis grid, either on
 * every data row, on the rows under the active File or Project group-by row, or on the selected
 * rows. Each public entry point raises IsRefreshing, shows the wait cursor, sends every row
 * through one per-row marker or clearer, then asks the ViolationViewGridService to refresh its
 * violations. Its finally block clears IsRefreshing, calls ComputeCorrectionState and restores the
 * cursor. OnLoadCompleted sets up the grouping and column widths, and ResetEditorState disables
 * the editing controls while window repainting is locked.
 */
using System;
using System.Windows.Forms;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;
using TalreLio.Core.Services;

namespace Analysis
{
	internal sealed partial class AnalysisGridPanel : RuleGridBase
	{
		/// <summary>
		/// The layout block runs only while isReadOnly is false. It expands the rows, groups band 0
		/// by Project and then File, fits the columns to the visible rows, and then sets isReadOnly
		/// so later calls skip it. HandleSeverityChanged runs on every call.
		/// </summary>
		public override void OnLoadCompleted()
		{
			if (!isReadOnly)
			{
				this.Rows.ExpandAll(true);
				// Project is added before File, so Project becomes the outer group and File groups
				// nest inside it.
				int projectGroupIndex = this.DisplayLayout.Bands[0].SortedColumns.Add("Project", false, true);
				int fileGroupIndex = this.DisplayLayout.Bands[0].SortedColumns.Add("File", false, true);
				this.DisplayLayout.Bands[0].Columns["LineNumber"].PerformAutoResize(Infragistics.Win.UltraWinGrid.PerformAutoSizeType.VisibleRows);
				this.DisplayLayout.Bands[0].Columns["ItemType"].PerformAutoResize(Infragistics.Win.UltraWinGrid.PerformAutoSizeType.VisibleRows);
				this.DisplayLayout.Bands[0].Columns["Category"].PerformAutoResize(Infragistics.Win.UltraWinGrid.PerformAutoSizeType.VisibleRows);
				this.DisplayLayout.Bands[0].Columns["CanCorrect"].PerformAutoResize(Infragistics.Win.UltraWinGrid.PerformAutoSizeType.VisibleRows);
				// Severity is sized only when its column is not hidden, while
				// SeverityImage is always sized.
				if (!this.DisplayLayout.Bands[0].Columns["Severity"].Hidden)
				{
					this.DisplayLayout.Bands[0].Columns["Severity"].PerformAutoResize(Infragistics.Win.UltraWinGrid.PerformAutoSizeType.VisibleRows);
				}
				this.DisplayLayout.Bands[0].Columns["SeverityImage"].PerformAutoResize(Infragistics.Win.UltraWinGrid.PerformAutoSizeType.VisibleRows);
				isReadOnly = true;
			}
			HandleSeverityChanged(this, System.EventArgs.Empty);
		}

		/// <summary>
		/// This sets the value to the opposite of what the group-by box's Hidden currently reports, so each call
		/// flips it.
		/// </summary>
		internal void SetActionVisibility()
		{
			this.DisplayLayout.GroupByBox.Hidden = !this.DisplayLayout.GroupByBox.Hidden;
		}

		/// <summary>
		/// Despite the name, this walks every data row from GetAllNonGroupByRows, not only the
		/// selected ones. Each row still has to pass all the checks in MarkRowCorrectable.
		/// </summary>
		internal void MarkSelectedRowsCorrectable()
		{
			// Pending window messages are handled before IsRefreshing is raised and the long row
			// walk begins.
			Application.DoEvents();
			IsRefreshing = true;
			try
			{
				System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
				Infragistics.Win.UltraWinGrid.UltraGridRow[] rows = this.Rows.GetAllNonGroupByRows();
				if (rows != null)
				{
					for (int i = 0; i < rows.Length; i++)
					{
						MarkRowCorrectable(rows[i]);
					}
				}
				// The refresh is inside the try, so the finally block still resets IsRefreshing
				// and the cursor if the walk or the refresh throws.
				ViolationViewGridService gridService = (ViolationViewGridService)ServiceManager.Services.GetService(typeof(ViolationViewGridService));
				gridService.RefreshViolations();
			}
			finally
			{
				// IsRefreshing is cleared before ComputeCorrectionState, so the recount happens
				// with the refresh already marked as finished.
				IsRefreshing = false;
				ComputeCorrectionState();
				System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
			}
		}

		/// <summary>
		/// The active row decides the scope. A File group marks its own data rows, and a Project
		/// group marks the rows inside its File groups. A group-by row with any other caption marks
		/// nothing, but the refresh still runs. When the active row is not a group-by row, the
		/// current selection is used instead.
		/// </summary>
		internal void MarkSelectedGroupRowsCorrectable()
		{
			Application.DoEvents();
			IsRefreshing = true;
			try
			{
				System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
				Infragistics.Win.UltraWinGrid.UltraGridGroupByRow groupRow = this.ActiveRow as Infragistics.Win.UltraWinGrid.UltraGridGroupByRow;
				Infragistics.Win.UltraWinGrid.Selected selected;
				if (groupRow != null)
				{
					if (groupRow.Column.Header.Caption == "File")
					{
						MarkGroupRowsCorrectable(groupRow);
					}
					else if (groupRow.Column.Header.Caption == "Project")
					{
						MarkGroupChildrenCorrectable(groupRow);
					}
				}
				else
				{
					selected = this.Selected;
					if (selected != null)
					{
						MarkSelectedRowCollectionCorrectable(selected.Rows);
					}
				}
				ViolationViewGridService gridService = (ViolationViewGridService)ServiceManager.Services.GetService(typeof(ViolationViewGridService));
				gridService.RefreshViolations();
			}
			finally
			{
				IsRefreshing = false;
				ComputeCorrectionState();
				System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
			}
		}

		/// <summary>
		/// Children of a Project group are either nested group-by rows, which are handed to
		/// MarkGroupRowsCorrectable, or data rows, which are marked directly. This covers only two
		/// levels of grouping.
		/// </summary>
		private void MarkGroupChildrenCorrectable(Infragistics.Win.UltraWinGrid.UltraGridGroupByRow groupRow)
		{
			Infragistics.Win.UltraWinGrid.UltraGridRow row = groupRow.GetChild(Infragistics.Win.UltraWinGrid.ChildRow.First);
			Infragistics.Win.UltraWinGrid.UltraGridRow nextRow;
			for (; row != null; row = nextRow)
			{
				Infragistics.Win.UltraWinGrid.UltraGridGroupByRow childGroupRow = row as Infragistics.Win.UltraWinGrid.UltraGridGroupByRow;
				if (childGroupRow != null)
				{
					MarkGroupRowsCorrectable(childGroupRow);
				}
				else
				{
					MarkRowCorrectable(row);
				}
				// The next sibling is fetched from the row just processed, and the loop ends when
				// GetSibling returns null.
				nextRow = row.GetSibling(Infragistics.Win.UltraWinGrid.SiblingRow.Next);
			}
		}

		private void MarkGroupRowsCorrectable(Infragistics.Win.UltraWinGrid.UltraGridGroupByRow groupRow)
		{
			Infragistics.Win.UltraWinGrid.UltraGridRow row = groupRow.GetChild(Infragistics.Win.UltraWinGrid.ChildRow.First);
			Infragistics.Win.UltraWinGrid.UltraGridRow nextRow;
			for (; row != null; row = nextRow)
			{
				MarkRowCorrectable(row);
				nextRow = row.GetSibling(Infragistics.Win.UltraWinGrid.SiblingRow.Next);
			}
		}

		private void MarkSelectedRowCollectionCorrectable(Infragistics.Win.UltraWinGrid.SelectedRowsCollection rows)
		{
			if (rows != null)
			{
				int count = rows.Count;
				for (int i = 0; i < count; i++)
				{
					Infragistics.Win.UltraWinGrid.UltraGridRow row = rows[i];
					MarkRowCorrectable(row);
				}
			}
		}

		/// <summary>
		/// A row is set to true only when all of these hold: it is bound to an IRule, its
		/// activation is not NoEdit, RowStateChecker returns false, the rule is Active and not
		/// already CanCorrect, the row has a SelectedCorrectionIndex cell whose value list has at
		/// least one item, SkipOnCheckAll is false, and IsCorrectableRow agrees. For example, an
		/// active rule with two correction choices but SkipOnCheckAll set is left unchanged.
		/// </summary>
		private void MarkRowCorrectable(Infragistics.Win.UltraWinGrid.UltraGridRow row)
		{
			TalreLio.CodeItRight.Sdk.Core.Rules.IRule rule = row.ListObject as TalreLio.CodeItRight.Sdk.Core.Rules.IRule;
			if (rule != null)
			{
				if (RowActivationGetter.Invoke(row) != Infragistics.Win.UltraWinGrid.Activation.NoEdit)
				{
					if (!RowStateChecker.Invoke(row))
					{
						if (rule.Status == TalreLio.CodeItRight.Sdk.Core.Rules.ActiveStatus.Active)
						{
							// This tests the rule object's CanCorrect, not the grid cell, so rows
							// whose rule already reports true are never written.
							if (!rule.CanCorrect)
							{
								if (GridKeyChecker.Invoke(row.Cells, "SelectedCorrectionIndex"))
								{
									Infragistics.Win.ValueList valueList = row.Cells["SelectedCorrectionIndex"].ValueList as Infragistics.Win.ValueList;
									if (valueList != null)
									{
										if (valueList.ValueListItems != null)
										{
											int itemCount = valueList.ValueListItems.Count;
											if (itemCount > 0)
											{
												if (rule.SkipOnCheckAll)
												{
													return;
												}
												if (IsCorrectableRow(row))
												{
													// suppressEvents is raised only around the single
													// cell write.
													suppressEvents = true;
													row.Cells["CanCorrect"].Value = true;
													suppressEvents = false;
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Like MarkSelectedRowsCorrectable, this covers every data row in the grid, not only the
		/// selection.
		/// </summary>
		internal void ClearSelectedRowsCorrectable()
		{
			Application.DoEvents();
			IsRefreshing = true;
			try
			{
				System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
				Infragistics.Win.UltraWinGrid.UltraGridRow[] rows = this.Rows.GetAllNonGroupByRows();
				if (rows != null)
				{
					for (int i = 0; i < rows.Length; i++)
					{
						ClearRowCorrectable(rows[i]);
					}
				}
				ViolationViewGridService gridService = (ViolationViewGridService)ServiceManager.Services.GetService(typeof(ViolationViewGridService));
				gridService.RefreshViolations();
			}
			finally
			{
				IsRefreshing = false;
				ComputeCorrectionState();
				System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
			}
		}

		/// <summary>
		/// This uses the same scope rules as MarkSelectedGroupRowsCorrectable, with the File and
		/// Project captions choosing the walk, but it clears the cells instead of setting them.
		/// </summary>
		internal void ClearSelectedGroupRowsCorrectable()
		{
			Application.DoEvents();
			IsRefreshing = true;
			try
			{
				System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
				Infragistics.Win.UltraWinGrid.UltraGridGroupByRow groupRow = this.ActiveRow as Infragistics.Win.UltraWinGrid.UltraGridGroupByRow;
				Infragistics.Win.UltraWinGrid.Selected selected;
				if (groupRow != null)
				{
					if (groupRow.Column.Header.Caption == "File")
					{
						ClearGroupRowsCorrectable(groupRow);
					}
					else if (groupRow.Column.Header.Caption == "Project")
					{
						ClearGroupChildrenCorrectable(groupRow);
					}
				}
				else
				{
					selected = this.Selected;
					if (selected != null)
					{
						ClearSelectedRowCollectionCorrectable(selected.Rows);
					}
				}
				ViolationViewGridService gridService = (ViolationViewGridService)ServiceManager.Services.GetService(typeof(ViolationViewGridService));
				gridService.RefreshViolations();
			}
			finally
			{
				IsRefreshing = false;
				ComputeCorrectionState();
				System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
			}
		}

		/// <summary>
		/// For each child, nested group-by rows go to ClearGroupRowsCorrectable and data rows are
		/// cleared directly, so only two levels of grouping are reached.
		/// </summary>
		private void ClearGroupChildrenCorrectable(Infragistics.Win.UltraWinGrid.UltraGridGroupByRow groupRow)
		{
			Infragistics.Win.UltraWinGrid.UltraGridRow row = groupRow.GetChild(Infragistics.Win.UltraWinGrid.ChildRow.First);
			Infragistics.Win.UltraWinGrid.UltraGridRow nextRow;
			for (; row != null; row = nextRow)
			{
				Infragistics.Win.UltraWinGrid.UltraGridGroupByRow childGroupRow = row as Infragistics.Win.UltraWinGrid.UltraGridGroupByRow;
				if (childGroupRow != null)
				{
					ClearGroupRowsCorrectable(childGroupRow);
				}
				else
				{
					ClearRowCorrectable(row);
				}
				nextRow = row.GetSibling(Infragistics.Win.UltraWinGrid.SiblingRow.Next);
			}
		}

		private void ClearGroupRowsCorrectable(Infragistics.Win.UltraWinGrid.UltraGridGroupByRow groupRow)
		{
			Infragistics.Win.UltraWinGrid.UltraGridRow row = groupRow.GetChild(Infragistics.Win.UltraWinGrid.ChildRow.First);
			Infragistics.Win.UltraWinGrid.UltraGridRow nextRow;
			for (; row != null; row = nextRow)
			{
				ClearRowCorrectable(row);
				nextRow = row.GetSibling(Infragistics.Win.UltraWinGrid.SiblingRow.Next);
			}
		}

		private void ClearSelectedRowCollectionCorrectable(Infragistics.Win.UltraWinGrid.SelectedRowsCollection rows)
		{
			if (rows != null)
			{
				int count = rows.Count;
				for (int i = 0; i < count; i++)
				{
					Infragistics.Win.UltraWinGrid.UltraGridRow row = rows[i];
					ClearRowCorrectable(row);
				}
			}
		}

		/// <summary>
		/// Clearing has fewer checks than marking. There is no activation, SkipOnCheckAll or
		/// IsCorrectableRow test. It needs the rule's CanCorrect and the cell's CanCorrect value
		/// both to be true, plus a non-empty correction value list.
		/// </summary>
		private void ClearRowCorrectable(Infragistics.Win.UltraWinGrid.UltraGridRow row)
		{
			TalreLio.CodeItRight.Sdk.Core.Rules.IRule rule = row.ListObject as TalreLio.CodeItRight.Sdk.Core.Rules.IRule;
			if (rule != null)
			{
				if (!RowStateChecker.Invoke(row))
				{
					if (rule.Status == TalreLio.CodeItRight.Sdk.Core.Rules.ActiveStatus.Active)
					{
						if (rule.CanCorrect)
						{
							// The cell must hold a boolean, because unboxing a null or DBNull
							// value here throws.
							if ((bool)row.Cells["CanCorrect"].Value)
							{
								if (GridKeyChecker.Invoke(row.Cells, "SelectedCorrectionIndex"))
								{
									Infragistics.Win.ValueList valueList = row.Cells["SelectedCorrectionIndex"].ValueList as Infragistics.Win.ValueList;
									if (valueList != null)
									{
										if (valueList.ValueListItems != null)
										{
											int itemCount = valueList.ValueListItems.Count;
											if (itemCount > 0)
											{
												suppressEvents = true;
												row.Cells["CanCorrect"].Value = false;
												suppressEvents = false;
											}
										}
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Calls from another thread are sent through InvokeMethod back into this same method, then
		/// return at once. Only the call on the UI thread does the work.
		/// </summary>
		internal void ResetEditorState()
		{
			if (this.InvokeRequired)
			{
				InvokeMethod(new System.Windows.Forms.MethodInvoker(ResetEditorState));
				return;
			}
			// The panel is looked up three parents above the grid. If that ancestor is not an
			// AnalyzeFilesPanel, nothing is reset.
			AnalyzeFilesPanel filesPanel = this.Parent.Parent.Parent as AnalyzeFilesPanel;
			if (filesPanel != null)
			{
				// LockWindowUpdate stops the panel from repainting while the controls change.
				// Win32 allows only one window to be locked at a time.
				bool locked = NativeMethods.LockWindowUpdate(filesPanel.Handle);
				try
				{
					clearAllButton.Enabled = false;
					addButton.Enabled = false;
					applyAllButton.Enabled = false;
					categoryEditor.Enabled = false;
					analysisLabel.Visible = false;
					this.Text = string.Empty;
					this.DisplayLayout.CaptionVisible = Infragistics.Win.DefaultableBoolean.False;
					// Pending messages are handled while repainting is still locked, and
					// OnAnalysisStateChanged(false) then reports that the analysis state has been
					// turned off.
					Application.DoEvents();
					OnAnalysisStateChanged(false);
				}
				finally
				{
					// Passing IntPtr.Zero unlocks the window, and doing it in finally releases the
					// lock even when a step above throws.
					bool unlocked = NativeMethods.LockWindowUpdate(System.IntPtr.Zero);
				}
			}
		}
	}
}
