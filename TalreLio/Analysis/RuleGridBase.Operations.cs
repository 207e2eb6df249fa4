/*
 * Adds editing, filtering, search and sort operations to a grid whose data source is a
 * RulesCollection of violations. The methods that change data follow one pattern: they suspend
 * painting and row synchronization, remove rules from the collection or build a new one, resume in
 * a finally block, and then restore an active row and scroll it into view. Along the way, the file
 * of each affected rule is passed to InstantReviewWorkersPool.Instance.AddFile. Grid fields such
 * as currencyManager, activeColumn, columnFilterHelper, searchOptions and isReadOnly are shared
 * with the rest of the partial class.
 */
using System;
using System.Windows.Forms;

using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

using TalreLio.Core.Services;
using TalreLio.CodeItRight;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Collections;
using TalreLio.CodeItRight.Sdk.Core.Rules;

namespace Analysis
{
	internal abstract partial class RuleGridBase : UltraGrid
	{
		internal void RemoveSelectedRules()
		{
			IProjectService projSrv =
				(IProjectService) ServiceManager.Services.GetService(typeof (IProjectService));
			// The row to select afterwards is found before anything is removed, while the current
			// selection still exists.
			UltraGridRow selectedRow = FindNeighborRow();
			ViolationViewGridService service = (ViolationViewGridService) ServiceManager.Services.GetService(typeof (ViolationViewGridService));
			RulesCollection rules = service.SelectedRules();
			if (rules != null)
			{
				// The count is read once, so the loop covers exactly the rules selected when the
				// call began.
				int numb = rules.Count;
				// The finally block resumes row synchronization and updates even if a Remove call
				// throws, so the grid is never left frozen.
				try
				{
					BeginUpdate();
					SuspendRowSynchronization();
					RulesCollection collection = DataSource as RulesCollection;
					if (collection != null)
					{
						for (int i = 0; i < numb; i++)
						{
							IRule rule = rules[i];
							collection.Remove(rule);
							string fileName = rule.GetFullFileName();
							if (fileName != null)
							{
								InstantReviewWorkersPool.Instance.AddFile(fileName, false, true);
							}
						}
					}
				}
				finally
				{
					ResumeRowSynchronization();
					EndUpdate();
				}
			}
			// This runs even when no rules were selected. It reloads the rows from the changed
			// list and then takes the CurrencyManager again from the BindingContext.
			Rows.Refresh(RefreshRow.ReloadData, false);
			currencyManager = (CurrencyManager) BindingContext[DataSource];
			// Each layout refresh runs in its own try block and its exceptions are discarded, so
			// one failure does not stop the later steps or the reselection below.
			try
			{
				DisplayLayout.RowScrollRegions.DirtyAllVisibleRows();
			}
			catch (Exception)
			{
			}
			try
			{
				DisplayLayout.ColScrollRegions.DirtyMetrics();
			}
			catch (Exception)
			{
			}
			try
			{
				DisplayLayout.ActiveRowScrollRegion.RegenerateVisibleRows();
			}
			catch (Exception)
			{
			}

			// When no neighbour row was found this is null, and nothing gets selected or scrolled.
			ActiveRow = selectedRow;

			if (ActiveRow != null)
			{
				ActiveRow.Selected = true;
				try
				{
					DisplayLayout.ActiveRowScrollRegion.RegenerateVisibleRows();
				}
				catch (Exception)
				{
				}
				DisplayLayout.ActiveRowScrollRegion.ScrollRowIntoView(ActiveRow);
			}
			ResumeLayout(false);
		}
		/// <summary>
		/// Removal is delegated to the collection's RemoveByProject. If the data source is not a
		/// RulesCollection, only the suspend and resume steps run. RemoveRulesForFile below works
		/// the same way with RemoveByFile.
		/// </summary>
		internal void RemoveRulesForProject(string projName)
		{
			try
			{
				SuspendLayout();
				BeginUpdate();
				SuspendRowSynchronization();
				RulesCollection rules = DataSource as RulesCollection;
				if (rules != null)
				{
					rules.RemoveByProject(projName);
				}
			}
			finally
			{
				ResumeRowSynchronization();
				EndUpdate();
				ResumeLayout(false);
			}
		}
		internal void RemoveRulesForFile(string file)
		{
			try
			{
				SuspendLayout();
				BeginUpdate();
				SuspendRowSynchronization();
				RulesCollection rules = DataSource as RulesCollection;
				if (rules != null)
				{
					rules.RemoveByFile(file);
				}
			}
			finally
			{
				ResumeRowSynchronization();
				EndUpdate();
				ResumeLayout(false);
			}
		}

		/// <summary>
		/// Builds a new list that holds only the rules whose ID equals oldRule.ID. For every other
		/// rule that has a file name, that file is passed to AddFile. The new list is then made the
		/// data source.
		/// </summary>
		internal virtual void ReplaceRule(IRule oldRule)
		{
			UltraGridRow parentRow = ActiveRow;
			// Nothing happens unless the active row is bound to an IRule. There must be an active
			// row, since its ListObject is read without a null check.
			IRule currRule = parentRow.ListObject as IRule;
			if( currRule != null )
			{
                RulesCollection tempRules = new RulesCollection();
				RulesCollection rules = DataSource as RulesCollection;
                UltraGridRow row = null;
                IRule rowRule = null;
				try
				{
					BeginUpdate();
					SuspendRowSynchronization();
					// The old row's rule is captured before the data source is replaced. After
					// SetViolations it is used to look up the matching row in the new list.
					row = FindRowByRuleId(oldRule);
					if (row != null)
					{
						rowRule = row.ListObject as IRule;
					}
					if( rules != null )
					{
					    int numb = rules.Count;
						for (int i = 0; i < numb; i++)
                        {
                            IRule ruleInCollection = rules[i];
                            if (ruleInCollection != null)
                            {
                                if (ruleInCollection.ID == oldRule.ID)
                                {
                                    tempRules.Add(ruleInCollection);
                                }
                                else
                                {
                                    string fileName = ruleInCollection.GetFullFileName();
                                    if (fileName != null)
                                    {
                                        InstantReviewWorkersPool.Instance.AddFile(fileName, false, true);
                                    }
                                }
                            }
						}
					}
				}
				finally
				{
					ResumeRowSynchronization();
					EndUpdate();
				}
                // LockWindowUpdate on the parent's handle stops repainting while the data source
                // is swapped. Passing IntPtr.Zero in the finally block releases it again.
                bool locked = NativeMethods.LockWindowUpdate(Parent.Handle);
				try
				{
					SetViolations(tempRules);
                    if (row != null && rowRule != null)
                    {
                        // When the rule has no row in the new list, the row found before the
                        // rebuild stays the scroll and selection target.
                        UltraGridRow newRow = FindRow(rowRule);
                        if( newRow != null )
                        {
                            row = newRow;
                        }
                    }
					try
					{
						DisplayLayout.ActiveRowScrollRegion.RegenerateVisibleRows();
					}
					catch (Exception)
					{
					}
					DisplayLayout.ActiveRowScrollRegion.ScrollRowIntoView(row);
					ActiveRow = row;
				}
				finally
				{
					NativeMethods.LockWindowUpdate(IntPtr.Zero);
				}
				ResumeLayout(false);
			}
		}

		/// <summary>
		/// This removes the violations of the given file from the grid, enters that file once in
		/// the given FileCollection and queues it for re-review; the other files' violations stay.
		/// </summary>
		internal void CollectRulesForFile(string file,
                                                FileCollection rules,
                                                Note n)
		{
			UltraGridRow parentRow = ActiveRow;
			RulesCollection rulesInCollection = new RulesCollection();
			RulesCollection rules1 = DataSource as RulesCollection;
		    UltraGridRow row = null;
			try
			{
				BeginUpdate();
				SuspendRowSynchronization();
				// The row is looked up before the list is rebuilt, and it is scrolled to and made
				// active after SetViolations.
				row = FindRowByFileName(file);
			    if (rules1 != null)
			    {
			        int numb = rules1.Count;
			        for (int i = 0; i < numb; i++)
			        {
			            IRule rule = rules1[i];
			            if (rule != null)
			            {
			                string fileName = rule.GetFullFileName();
			                // File names are compared with exact, case-sensitive string equality;
			                // the violations of other files stay in the list.
			                if (fileName != file)
			                {
			                    rulesInCollection.Add(rule);
			                    continue;
			                }
			                // At most one entry is added per call.
			                if (!rules.ContainsKey(file))
			                {
			                    RulesCollection collection = new RulesCollection(1);
			                    collection.Add(rule);
			                    rules.Add(rule.Project, file, true, n);
			                }
			                // This call runs once for each matching violation. For example, a file
			                // with three violations leads to three AddFile calls, while
			                // FileCollection gains at most one entry.
			                InstantReviewWorkersPool.Instance.AddFile(fileName, false, true);
			            }
					}
				}
			}
			finally
			{
				ResumeRowSynchronization();
				EndUpdate();
			}
            bool locked = NativeMethods.LockWindowUpdate(Parent.Handle);
			try
			{
				SetViolations(rulesInCollection);
				try
				{
					DisplayLayout.ActiveRowScrollRegion.RegenerateVisibleRows();
				}
				catch (Exception)
				{
				}
				DisplayLayout.ActiveRowScrollRegion.ScrollRowIntoView(row);
				ActiveRow = row;
			}
			finally
			{
				NativeMethods.LockWindowUpdate(IntPtr.Zero);
			}
			ResumeLayout(false);
			
		}

		/// <summary>
		/// When filtering is on, this clears only the conditions of the column keyed exactly
		/// "Severity" in the first band and then turns filtering off. When filtering is off, it
		/// only turns filtering back on.
		/// </summary>
		internal void ToggleSeverityFilter()
		{
			if (DisplayLayout.Override.AllowRowFiltering == DefaultableBoolean.True)
			{
				UltraGridBand band = DisplayLayout.Bands[0];
				ColumnFiltersCollection colFilters = band.ColumnFilters;
				if (colFilters != null)
				{
					// k holds the filter count, read once before the loop starts.
					for (int k = colFilters.Count, i = 0; i < k; i++)
					{
						ColumnFilter colFilter = colFilters[i];
						if (colFilter.Column != null)
						{
							if (colFilter.Column.Key == "Severity")
							{
								colFilter.ClearFilterConditions();
							}
						}
					}
				}

				DisplayLayout.Override.AllowRowFiltering = DefaultableBoolean.False;
				return;
			}
			DisplayLayout.Override.AllowRowFiltering = DefaultableBoolean.True;
		}

		internal void RefreshGrid()
		{
			// Calls from another thread are passed to the UI thread with Invoke, which waits until
			// SelectFirstRow has finished.
			if (InvokeRequired)
			{
				Invoke(new MethodInvoker(SelectFirstRow), new object[0]);
				return;
			}
			SelectFirstRow();
		}

		internal void ReloadRules()
		{
			SelectAllRows();
		}

		internal void ClearSavedSettings()
		{
			// Saved settings are cleared by storing an empty string under the grid caption as the
			// property key. The display layout is then reset.
			isReadOnly = false;
			PropertyService propertyService =
				(PropertyService) ServiceManager.Services.GetService(typeof (PropertyService));
			propertyService.SetProperty(GetCaption(), string.Empty);
			ResetDisplayLayout();
		}

		internal void AttachSeverityColumn()
		{
			if (activeColumn == null)
			{
				return;
			}
			// The SearchRowForm is created on first use and reused after that. It is bound again
			// to whichever column is active at the time of the call.
			if (columnFilterHelper == null)
			{
				columnFilterHelper = new SearchRowForm();
			}
			columnFilterHelper.Bind(this, activeColumn);
		}

		internal void FindViolation()
		{
			UltraGridRow rowSelected = ActiveRow;
            // With no active row, the search starts from the first child row. Each direction moves
            // before it tests a row, so the starting row is not checked in the Down and Up passes.
            if (rowSelected == null)
            {
                rowSelected = GetRow(ChildRow.First);
            }

			// The Down option walks through next rows and the Up option walks through previous
			// rows.
			if( searchOptions.SearchDirection == SearchDirectionEnum.Down )
			{
				while (rowSelected != null)
				{
					rowSelected = GetNextRow(rowSelected);
					if (GoToMatch(rowSelected))
					{
						return;
					}
				}
			}
			else if (searchOptions.SearchDirection == SearchDirectionEnum.Up)
			{
				while (rowSelected != null)
				{
					rowSelected = GetPreviousRow(rowSelected);
					if (GoToMatch(rowSelected))
					{
						return;
					}
				}
			}
			else if (searchOptions.SearchDirection == SearchDirectionEnum.All)
			{
				// The All option searches backward from the current row, then starts again from
				// the first row and continues forward.
				while (rowSelected != null)
				{
					rowSelected = GetPreviousRow(rowSelected);
					if (GoToMatch(rowSelected))
					{
						return;
					}
				}
				rowSelected = GetFirstRow();
				while (rowSelected != null)
				{
					if (GoToMatch(rowSelected))
					{
						return;
					}
					UltraGridRow nextRow = GetNextRow(rowSelected);
					rowSelected = nextRow;
				}
			}

			// The message is reached only when no GoToMatch call returned true, and for a
			// direction other than Down, Up or All.
			IMessageService msgSrv = 
				(IMessageService)ServiceManager.Services.GetService(typeof(IMessageService));
			msgSrv.ShowInformation("The specified text not found.", "Violation Search");
		}
		/// <summary>
		/// Both sort methods pass the chosen SortIndicator to ApplySortIndicator.
		/// </summary>
		internal void SortAscending()
		{
			ApplySortIndicator(SortIndicator.Ascending);
		}
		internal void SortDescending()
		{
			ApplySortIndicator(SortIndicator.Descending);
		}
	}
}
