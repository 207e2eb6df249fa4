/*
 * Backs a rule grid with loading, selection, hit-testing, find and layout saving. LoadRules
 * appends rules to the bound collection, moves the binding position to the first item and
 * refreshes the grid. Find starts from GetFirstRow or a row from FindRow, steps with GetNextRow or
 * GetPreviousRow, and tests each row with GoToMatch, which calls FindInRow and, through it,
 * IsMatch for each cell under searchOptions. The activeColumn field is shared: UpdateHitTest and
 * FindInRow write it, and GoToMatch reads it to pick the cell to activate.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;
using TalreLio.CodeItRight;
using TalreLio.CodeItRight.Sdk.Core.Collections;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.Core.Services;

namespace Analysis
{
	internal abstract partial class RuleGridBase : UltraGrid
	{
		private void LoadRules(ICollection items)
		{
			RulesCollection rulesCollection = items as RulesCollection;
			try
			{
				Cursor.Current = Cursors.WaitCursor;
				// Pumping messages here lets the wait cursor appear before the long update starts.
				Application.DoEvents();
				this.BeginUpdate();
				this.SuspendRowSynchronization();
				RulesCollection rules = this.DataSource as RulesCollection;
				// When nothing is bound yet, a new collection goes to SetViolations before
				// AddRange, so the rules are added to that same instance.
				if (rules == null)
				{
					rules = new RulesCollection();
					this.SetViolations(rules);
				}
				rules.AddRange(rulesCollection);
				this.ResumeRowSynchronization();
				this.EndUpdate();
				if (this.Rows != null)
				{
					this.Rows.Refresh(RefreshRow.ReloadData, false);
				}
				// The currency manager is read after the reload, and the position is moved only
				// when items exist and it is not already at 0.
				this.currencyManager = (CurrencyManager)this.BindingContext[this.DataSource];
				if (this.currencyManager.Count > 0 && this.currencyManager.Position != 0)
				{
					this.currencyManager.Position = 0;
				}
				this.SyncWithCurrencyManager = false;
				OnLoadCompleted();
				// IsRefreshing stays true for the whole of RefreshGrid, and the finally resets it
				// even if RefreshGrid throws.
				this.IsRefreshing = true;
				try
				{
					this.RefreshGrid();
				}
				finally
				{
					this.IsRefreshing = false;
				}
			}
			finally
			{
				// The outer finally restores the cursor on every path, including exceptions.
				Cursor.Current = Cursors.Default;
				Application.DoEvents();
			}
		}

		private void SelectAllRows()
		{
			Cursor.Current = Cursors.WaitCursor;
			this.BeginUpdate();
			try
			{
				// Each top-level row goes through SelectRow, which recurses, and
				// BeginUpdate/EndUpdate limit this to a single repaint.
				RowEnumerator enumerator = this.Rows.GetEnumerator();
				try
				{
					while (enumerator.MoveNext())
					{
						UltraGridRow ultraGridRow = enumerator.Current;
						this.SelectRow(ultraGridRow);
					}
				}
				finally
				{
					IDisposable disposable = enumerator as IDisposable;
					if (disposable != null)
					{
						disposable.Dispose();
					}
				}
			}
			finally
			{
				this.EndUpdate();
				Cursor.Current = Cursors.Default;
			}
		}

		private void SelectChildRows(UltraGridRow parentRow)
		{
			// Callers must pass a row that has children, since the first child is used without a
			// null check; SelectRow checks HasChild before calling here.
			UltraGridRow row = parentRow.GetChild(ChildRow.First);
			this.SelectRow(row);
			while (row.HasNextSibling())
			{
				row = row.GetSibling(SiblingRow.Next);
				this.SelectRow(row);
			}
		}

		private void SelectRow(UltraGridRow row)
		{
			// Only rows without children are marked selected; parent rows pass the selection down
			// to their leaves.
			if (row.HasChild())
			{
				this.SelectChildRows(row);
			}
			else
			{
				row.Selected = true;
			}
		}

		private void UpdateHitTest(Point point)
		{
			// Both fields are cleared first, so a point over no element or no cell leaves them
			// null.
			this.activeColumn = null;
			this.contextRow = null;
			UIElement uIElement = this.DisplayLayout.UIElement.ElementFromPoint(point);
			if (uIElement == null)
			{
				return;
			}
			this.contextRow = (UltraGridRow)uIElement.GetContext(typeof(UltraGridRow));
			UIElement element = this.DisplayLayout.UIElement.ElementFromPoint(point);
			if (element == null)
			{
				return;
			}
			// The search climbs to the enclosing cell element, and the exact type check rejects
			// types derived from CellUIElement.
			element = element.GetAncestor(typeof(CellUIElement));
			if (element == null)
			{
				return;
			}
			if (element.GetType() != typeof(CellUIElement))
			{
				return;
			}
			CellUIElement cellUIElement = (CellUIElement)element;
			this.activeColumn = cellUIElement.Column;
		}

		private UltraGridRow GetFirstChildRow(UltraGridGroupByRow groupByRow)
		{
			// The search descends through nested group-by rows by their first row and stops at the
			// first ordinary row; an empty group gives null.
			if (groupByRow.Rows != null && groupByRow.Rows.Count > 0)
			{
				UltraGridRow ultraGridRow = groupByRow.Rows[0];
				if (ultraGridRow is UltraGridGroupByRow)
				{
					return this.GetFirstChildRow((UltraGridGroupByRow)ultraGridRow);
				}
				return ultraGridRow;
			}
			return null;
		}

		private UltraGridRow GetFirstRow()
		{
			bool flag = false;
			ColumnFiltersCollection columnFilters = this.DisplayLayout.Bands[0].ColumnFilters;
			int num = columnFilters.Count;
			// The flag is set when any band-0 column filter has conditions, because then Rows[0]
			// may be a row that is filtered out.
			for (int i = 0; i < num; i++)
			{
				if (columnFilters[i].FilterConditions.Count > 0)
				{
					flag = true;
					break;
				}
			}
			if (this.Rows.Count > 0)
			{
				UltraGridRow ultraGridRow = null;
				if (!flag)
				{
					ultraGridRow = this.Rows[0];
				}
				else
				{
					UltraGridRow[] array = this.Rows.GetFilteredInNonGroupByRows();
					if (array != null && array.Length > 0)
					{
						ultraGridRow = array[0];
					}
				}
				if (ultraGridRow != null)
				{
					// The search descends by first child until it reaches a leaf, so with group-by
					// active the result is a data row.
					while (ultraGridRow.HasChild())
					{
						ultraGridRow = ultraGridRow.GetChild(ChildRow.First);
					}
				}
				return ultraGridRow;
			}
			return null;
		}

		private UltraGridRow FindRow(IRule rule)
		{
			UltraGridRow[] array = this.Rows.GetFilteredInNonGroupByRows();
			if (array != null)
			{
				int num = array.Length;
				for (int i = 0; i < num; i++)
				{
					UltraGridRow ultraGridRow = array[i];
					// The rule is compared by reference with each filtered-in data row's bound
					// object, and a rule that is filtered out or absent gives null.
					if (ultraGridRow.ListObject == rule)
					{
						return ultraGridRow;
					}
				}
			}
			return null;
		}

		private bool IsMatch(string findText, string text)
		{
			// When WrapAround is false, both strings are lower-cased and the compare ignores case;
			// when it is true, case matters.
			if (!this.searchOptions.WrapAround)
			{
				findText = findText.ToLower();
				text = text.ToLower();
			}
			bool result;
			if (this.searchOptions.SearchContent == SearchContentEnum.AnyPartOfField)
			{
				if (findText.Length > text.Length)
				{
					result = false;
					return result;
				}
				if (findText.Length == text.Length)
				{
					result = findText == text;
					return result;
				}
				// The window slides across the text: for findText "ab" and text "xabc", i runs 0
				// to 2 and matches at i=1. An empty findText matches any text in this mode and in
				// StartOfField.
				for (int i = 0; i <= text.Length - findText.Length; i++)
				{
					if (findText == text.Substring(i, findText.Length))
					{
						result = true;
						return result;
					}
				}
				result = false;
				return result;
			}
			if (this.searchOptions.SearchContent == SearchContentEnum.WholeField)
			{
				result = findText == text;
				return result;
			}
			if (this.searchOptions.SearchContent == SearchContentEnum.StartOfField)
			{
				// When findText is as long as text or longer, a prefix test reduces to plain
				// equality.
				if (findText.Length >= text.Length)
				{
					result = findText == text;
					return result;
				}
				result = text.Substring(0, findText.Length) == findText;
				return result;
			}
			// Any other SearchContent value never matches.
			result = false;
			return result;
		}

		private bool FindInRow(UltraGridRow row)
		{
			if (row == null)
			{
				return false;
			}
			// ReplaceText is used as a column key, and "Violation" is mapped to the "Message"
			// column.
			string text = this.searchOptions.ReplaceText;
			if (text == "Violation")
			{
				text = "Message";
			}
			bool flag = true;
			if (this.DisplayLayout.Bands[0].Columns.Exists(text))
			{
				flag = false;
			}
			// When that key is not a band-0 column, each visible column is tried in enumeration
			// order and the first match wins.
			if (flag)
			{
				ColumnEnumerator enumerator = this.DisplayLayout.Bands[0].Columns.GetEnumerator();
				try
				{
					while (enumerator.MoveNext())
					{
						UltraGridColumn ultraGridColumn = enumerator.Current;
						if (!ultraGridColumn.Hidden && row.Cells != null && row.Cells[ultraGridColumn.Key].Value != null && this.IsMatch(this.searchOptions.FindText, row.Cells[ultraGridColumn.Key].Value.ToString()))
						{
							this.activeColumn = ultraGridColumn;
							bool result = true;
							return result;
						}
					}
				}
				finally
				{
					IDisposable disposable = enumerator as IDisposable;
					if (disposable != null)
					{
						disposable.Dispose();
					}
				}
			}
			else
			{
				UltraGridColumn ultraGridColumn2 = this.DisplayLayout.Bands[0].Columns[text];
				if (row.Cells[ultraGridColumn2.Key].Value != null && this.IsMatch(this.searchOptions.FindText, row.Cells[ultraGridColumn2.Key].Value.ToString()))
				{
					this.activeColumn = ultraGridColumn2;
					bool result = true;
					return result;
				}
			}
			return false;
		}

		private bool GoToMatch(UltraGridRow row)
		{
			if (this.FindInRow(row))
			{
				// On a match, the row becomes active, then the matched cell, and that row becomes
				// the only selected row; exceptions from clearing the selection are ignored.
				this.ActiveRow = row;
				if (this.activeColumn != null)
				{
					this.ActiveCell = row.Cells[this.activeColumn.Key];
					try
					{
						this.Selected.Rows.Clear();
					}
					catch (Exception)
					{
					}
					this.Selected.Rows.Add(row);
				}
				return true;
			}
			return false;
		}

		private UltraGridRow GetPreviousRow(UltraGridRow row)
		{
			if (row.HasPrevSibling())
			{
				return row.GetSibling(SiblingRow.Previous);
			}
			// With no previous sibling, the search climbs to the nearest ancestor that has one and
			// returns that sibling's last child. For groups A(a1,a2) and B(b1,b2), b1 gives a2. It
			// goes down only one level and returns null when that sibling has no children.
			UltraGridRow ultraGridRow = row.ParentRow;
			while (ultraGridRow != null && !ultraGridRow.HasPrevSibling())
			{
				ultraGridRow = ultraGridRow.ParentRow;
			}
			if (ultraGridRow == null)
			{
				return null;
			}
			ultraGridRow = ultraGridRow.GetSibling(SiblingRow.Previous);
			if (ultraGridRow.HasChild())
			{
				return ultraGridRow.GetChild(ChildRow.Last);
			}
			return null;
		}

		private UltraGridRow GetNextRow(UltraGridRow row)
		{
			if (row.HasNextSibling())
			{
				return row.GetSibling(SiblingRow.Next);
			}
			// This mirrors GetPreviousRow: from a2 in the same example it returns b1, and it
			// returns null past the last group.
			UltraGridRow ultraGridRow = row.ParentRow;
			while (ultraGridRow != null && !ultraGridRow.HasNextSibling())
			{
				ultraGridRow = ultraGridRow.ParentRow;
			}
			if (ultraGridRow == null)
			{
				return null;
			}
			ultraGridRow = ultraGridRow.GetSibling(SiblingRow.Next);
			if (ultraGridRow.HasChild())
			{
				return ultraGridRow.GetChild(ChildRow.First);
			}
			return null;
		}

		protected virtual void ResetSearchState()
		{
			this.SearchState.HideDropDown();
			// The timer is stopped only when HelpTopic is non-empty. helpSetup is set to null
			// after disposal, so a repeated call skips it.
			if (this.HelpTopic != null && this.HelpTopic.Length > 0)
			{
				this.refreshTimer.Stop();
			}
			if (this.helpSetup != null)
			{
				this.helpSetup.ResetHandles();
				this.helpSetup.Dispose();
				this.helpSetup = null;
			}
		}

		internal void SaveLayout()
		{
			try
			{
				MemoryStream memoryStream = new MemoryStream();
				if (this.DisplayLayout != null)
				{
					// The full layout is serialized to a string and stored in the property service
					// under the grid's caption; any exception is swallowed.
					this.DisplayLayout.Save(memoryStream, PropertyCategories.All);
					string layoutText = ReadStreamAsString(memoryStream);
					PropertyService propertyService = (PropertyService)ServiceManager.Services.GetService(typeof(PropertyService));
					propertyService.SetProperty(this.GetCaption(), layoutText);
				}
			}
			catch (Exception)
			{
			}
		}
	}
}
