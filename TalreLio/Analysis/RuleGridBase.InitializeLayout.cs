/*
 * Sets up the rule grid's first band each time the grid raises its layout-initialization event,
 * along one of three paths chosen by the isReadOnly field. If the field is already true on entry,
 * only a few guarded column tweaks run inside a try that drops any exception. Otherwise
 * TryLoadLayout is called and its result is stored in the field. On true, a short set of fixups is
 * applied to the loaded layout. On false, a full default layout is built: column visibility,
 * captions, widths, a Severity value list, a SeverityImage column, visible order, and selection
 * and sorting behaviour. Once the field is true every later call takes the first path; after a
 * failed load it stays false, so the next call tries TryLoadLayout again.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;

namespace Analysis
{
	internal abstract partial class RuleGridBase : global::Infragistics.Win.UltraWinGrid.UltraGrid
	{
		/// <summary>
		/// Band 0 of the event's layout is read up front, and every path below works on that band
		/// only; being virtual, derived grids can replace the whole routine.
		/// </summary>
		protected virtual void HandleInitializeLayout(
		  object sender, 
		  global::Infragistics.Win.UltraWinGrid.InitializeLayoutEventArgs e)
		{
			global::Infragistics.Win.UltraWinGrid.UltraGridLayout ultraGridLayout =
			  e.Layout;
			global::Infragistics.Win.UltraWinGrid.UltraGridBand ultraGridBand = 
				ultraGridLayout.Bands[0];
			// Early path, taken only when the flag was true before this call. Any exception from
			// the guarded tweaks is caught and dropped, and the method returns either way, so none
			// of the fixup or default setup below runs.
			if (this.isReadOnly)
			{
				try
				{
					if (ultraGridLayout != null)
					{
						if (ultraGridLayout.Bands != null)
						{
							if (ultraGridLayout.Bands.Count > 0 &&
								ultraGridBand != null)
							{
								if (GridKeyChecker.Invoke(ultraGridBand.Columns, 
									"Severity"))
								{
									// The Severity column is reset to 80 only when its current
									// value, read through its Width, is below 5. A
									// collapsed column from a stored layout is restored, and any
									// larger user value is kept.
									if (ultraGridBand.Columns["Severity"].Width < 5)
									{
										ultraGridBand.Columns["Severity"].Width = 80;
									}
								}
								// Languages is hidden and kept out of the column chooser here and
								// again in both later paths, each time behind a GridKeyChecker
								// call on the same key the indexer then uses.
								if (GridKeyChecker.Invoke(ultraGridBand.Columns, 
									"Languages"))
								{
									ColumnHiddenSetter.Invoke(ultraGridBand.Columns["Languages"], true);
									ultraGridBand.Columns["Languages"].ExcludeFromColumnChooser = global::Infragistics.Win.UltraWinGrid.ExcludeFromColumnChooser.True;
								}
							}
						}
					}
				}
				catch (global::System.Exception)
				{
				}
				return;
			}
			if (!this.isReadOnly)
			{
				// The bool from TryLoadLayout is kept in the field, so a true result both selects
				// the fixup path just below and sends every later call to the early path.
				this.isReadOnly = TryLoadLayout();
			}
			// Fixup path after a successful load: the default widths, captions and positions
			// further down are not applied, so the loaded values stay. Only header appearance,
			// hiding, one column swap, the SeverityImage value list and the LineNumber comparer
			// are applied.
			if (this.isReadOnly)
			{
				ultraGridBand.Header.Appearance = ultraGridBand.Layout.CaptionAppearance;
				// SkipOnCheckAll, ExclusionNote, IsStyleCopRule and Languages are each hidden and
				// removed from the chooser in the same two steps the default path uses, each only
				// after its own guard.
				if (GridKeyChecker.Invoke(ultraGridBand.Columns, 
					"SkipOnCheckAll"))
				{
					ColumnHiddenSetter.Invoke(ultraGridBand.Columns["SkipOnCheckAll"], true);
					ultraGridBand.Columns["SkipOnCheckAll"].ExcludeFromColumnChooser = global::Infragistics.Win.UltraWinGrid.ExcludeFromColumnChooser.True;
				}
				if (GridKeyChecker.Invoke(ultraGridBand.Columns, 
					"DefaultCorrectionOptionIndex"))
				{
					// DefaultCorrectionOptionIndex is replaced by a new column keyed
					// SelectedCorrectionIndex with the caption Action, typed int.
					// Convert.ToBoolean(1) is simply true, so it gets the same argument as the
					// other hidden columns.
					ultraGridBand.Columns.Remove("DefaultCorrectionOptionIndex");
					global::Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn = 
						ultraGridBand.Columns.Add("SelectedCorrectionIndex", "Action");
					ultraGridColumn.DataType = typeof(int);
					ColumnHiddenSetter.Invoke(ultraGridColumn, global::System.Convert.ToBoolean(1));
					ultraGridColumn.ExcludeFromColumnChooser = global::Infragistics.Win.UltraWinGrid.ExcludeFromColumnChooser.True;
				}
				if (GridKeyChecker.Invoke(ultraGridBand.Columns, 
					"ExclusionNote"))
				{
					ColumnHiddenSetter.Invoke(ultraGridBand.Columns["ExclusionNote"], true);
					ultraGridBand.Columns["ExclusionNote"].ExcludeFromColumnChooser = global::Infragistics.Win.UltraWinGrid.ExcludeFromColumnChooser.True;
				}
				if (GridKeyChecker.Invoke(ultraGridBand.Columns, 
					"SeverityImage"))
				{
					// SeverityImage already exists in a loaded layout, so it is not added again;
					// only PopulateSeverityValueList is run on it with this layout.
					PopulateSeverityValueList(ultraGridLayout, 
						ultraGridBand.Columns["SeverityImage"]);
				}
				if (GridKeyChecker.Invoke(ultraGridBand.Columns, 
					"LineNumber"))
				{
					// The default path sets the same comparer, so LineNumber sorts with
					// CellTextComparer whether the layout was loaded or built.
					ultraGridBand.Columns["LineNumber"].SortComparer = new RuleGridBase.CellTextComparer();
				}
				if (GridKeyChecker.Invoke(ultraGridBand.Columns, 
					"IsStyleCopRule"))
				{
					ColumnHiddenSetter.Invoke(ultraGridBand.Columns["IsStyleCopRule"], true);
					ultraGridBand.Columns["IsStyleCopRule"].ExcludeFromColumnChooser = global::Infragistics.Win.UltraWinGrid.ExcludeFromColumnChooser.True;
				}
				if (GridKeyChecker.Invoke(ultraGridBand.Columns, 
					"Languages"))
				{
					ColumnHiddenSetter.Invoke(ultraGridBand.Columns["Languages"], true);
					ultraGridBand.Columns["Languages"].ExcludeFromColumnChooser = global::Infragistics.Win.UltraWinGrid.ExcludeFromColumnChooser.True;
				}
				return;
			}
			// Default path, reached only when the flag was false on entry and TryLoadLayout
			// returned false. The theme is applied before any column setting, so the per-column
			// values below are set after it.
			ApplyLayoutTheme(ultraGridLayout);
			// Keeps the grid's active row tied to the position of the binding's CurrencyManager.
			this.SyncWithCurrencyManager = true;
			// One column scroll region and one row scroll region at most, so the view cannot be
			// split into panes.
			ultraGridLayout.MaxColScrollRegions = 1;
			ultraGridLayout.MaxRowScrollRegions = 1;
			// Each internal column is given true through ColumnHiddenSetter and then excluded
			// from the column chooser. The user then has no way to bring it back. Columns given
			// false stay visible to the user.
			ColumnHiddenSetter.Invoke(ultraGridBand.Columns["Name"], true);
			ColumnHiddenSetter.Invoke(ultraGridBand.Columns["Scopes"], true);
			ultraGridBand.Columns["Scopes"].ExcludeFromColumnChooser = global::Infragistics.Win.UltraWinGrid.ExcludeFromColumnChooser.True;
			ColumnHiddenSetter.Invoke(ultraGridBand.Columns["Status"], true);
			ultraGridBand.Columns["Status"].ExcludeFromColumnChooser = global::Infragistics.Win.UltraWinGrid.ExcludeFromColumnChooser.True;
			ColumnHiddenSetter.Invoke(ultraGridBand.Columns["Element"], true);
			ultraGridBand.Columns["Element"].ExcludeFromColumnChooser = global::Infragistics.Win.UltraWinGrid.ExcludeFromColumnChooser.True;
			ColumnHiddenSetter.Invoke(ultraGridBand.Columns["AutoCorrectionOptions"], true);
			ultraGridBand.Columns["AutoCorrectionOptions"].ExcludeFromColumnChooser = global::Infragistics.Win.UltraWinGrid.ExcludeFromColumnChooser.True;
			ColumnHiddenSetter.Invoke(ultraGridBand.Columns["AvailableTargets"], true);
			ultraGridBand.Columns["AvailableTargets"].ExcludeFromColumnChooser = global::Infragistics.Win.UltraWinGrid.ExcludeFromColumnChooser.True;
			if (GridKeyChecker.Invoke(ultraGridBand.Columns, 
				"Languages"))
			{
				ColumnHiddenSetter.Invoke(ultraGridBand.Columns["Languages"], true);
				ultraGridBand.Columns["Languages"].ExcludeFromColumnChooser = global::Infragistics.Win.UltraWinGrid.ExcludeFromColumnChooser.True;
			}
			ColumnHiddenSetter.Invoke(ultraGridBand.Columns["Targets"], true);
			ultraGridBand.Columns["Targets"].ExcludeFromColumnChooser = global::Infragistics.Win.UltraWinGrid.ExcludeFromColumnChooser.True;
			ColumnHiddenSetter.Invoke(ultraGridBand.Columns["ItemFullyQualifiedName"], true);
			ultraGridBand.Columns["ItemFullyQualifiedName"].ExcludeFromColumnChooser = global::Infragistics.Win.UltraWinGrid.ExcludeFromColumnChooser.True;
			ColumnHiddenSetter.Invoke(ultraGridBand.Columns["Title"], false);
			ColumnHiddenSetter.Invoke(ultraGridBand.Columns["CanCorrect"], true);
			ultraGridBand.Columns["CanCorrect"].ExcludeFromColumnChooser = global::Infragistics.Win.UltraWinGrid.ExcludeFromColumnChooser.True;
			ColumnHiddenSetter.Invoke(ultraGridBand.Columns["SkipOnCheckAll"], true);
			ultraGridBand.Columns["SkipOnCheckAll"].ExcludeFromColumnChooser = global::Infragistics.Win.UltraWinGrid.ExcludeFromColumnChooser.True;
			ColumnHiddenSetter.Invoke(ultraGridBand.Columns["SelectedCorrectionIndex"], true);
			ultraGridBand.Columns["SelectedCorrectionIndex"].ExcludeFromColumnChooser = global::Infragistics.Win.UltraWinGrid.ExcludeFromColumnChooser.True;
			ColumnHiddenSetter.Invoke(ultraGridBand.Columns["Category"], false);
			ColumnHiddenSetter.Invoke(ultraGridBand.Columns["Severity"], false);
			ColumnHiddenSetter.Invoke(ultraGridBand.Columns["ItemName"], false);
			ColumnHiddenSetter.Invoke(ultraGridBand.Columns["LineNumber"], false);
			ColumnHiddenSetter.Invoke(ultraGridBand.Columns["ItemType"], false);
			ColumnHiddenSetter.Invoke(ultraGridBand.Columns["ViolationDescription"], true);
			ultraGridBand.Columns["ViolationDescription"].ExcludeFromColumnChooser = global::Infragistics.Win.UltraWinGrid.ExcludeFromColumnChooser.True;
			ColumnHiddenSetter.Invoke(ultraGridBand.Columns["CorrectDescription"], true);
			ultraGridBand.Columns["CorrectDescription"].ExcludeFromColumnChooser = global::Infragistics.Win.UltraWinGrid.ExcludeFromColumnChooser.True;
			ColumnHiddenSetter.Invoke(ultraGridBand.Columns["ID"], true);
			ColumnHiddenSetter.Invoke(ultraGridBand.Columns["File"], false);
			ColumnHiddenSetter.Invoke(ultraGridBand.Columns["Project"], false);
			// Author, Email and Url, like Name and ID, get true with no ExcludeFromColumnChooser
			// setting, so they are still listed in the column chooser.
			ColumnHiddenSetter.Invoke(ultraGridBand.Columns["Author"], true);
			ColumnHiddenSetter.Invoke(ultraGridBand.Columns["Email"], true);
			ColumnHiddenSetter.Invoke(ultraGridBand.Columns["Url"], true);
			ColumnHiddenSetter.Invoke(ultraGridBand.Columns["ExclusionNote"], true);
			ultraGridBand.Columns["ExclusionNote"].ExcludeFromColumnChooser = global::Infragistics.Win.UltraWinGrid.ExcludeFromColumnChooser.True;
			// Title is shown under the header Violation, 330 wide by default, with 50 as the floor
			// when the user resizes it.
			ultraGridBand.Columns["Title"].Format = "g";
			ultraGridBand.Columns["Title"].CellAppearance.TextHAlign = global::Infragistics.Win.HAlign.Left;
			ultraGridBand.Columns["Title"].CellAppearance.TextVAlign = global::Infragistics.Win.VAlign.Middle;
			ultraGridBand.Columns["Title"].Header.Caption = "Violation";
			ultraGridBand.Columns["Title"].Width = 330;
			ultraGridBand.Columns["Title"].MinWidth = 50;
			ultraGridBand.Columns["Severity"].Width = 80;
			ultraGridBand.Columns["Severity"].MinWidth = 20;
			// The caption Severity goes to the SeverityImage column added further down, so the two
			// headers differ: Severity Name here, Severity there.
			ultraGridBand.Columns["Severity"].Header.Caption = "Severity Name";
			ultraGridBand.Columns["Severity"].Header.Enabled = true;
			ultraGridBand.Columns["Severity"].CellAppearance.TextHAlign = global::Infragistics.Win.HAlign.Left;
			ultraGridBand.Columns["Severity"].CellAppearance.TextVAlign = global::Infragistics.Win.VAlign.Middle;
			ultraGridBand.Columns["Severity"].AutoSizeMode = global::Infragistics.Win.UltraWinGrid.ColumnAutoSizeMode.AllRowsInBand;
			// Severity gets three ColumnHiddenSetter calls in all: false earlier, true here, then
			// Convert.ToBoolean(0), which is false. The last call is the one that stands, so its
			// final argument is false, the same as its first.
			ColumnHiddenSetter.Invoke(ultraGridBand.Columns["Severity"], true);
			InstanceHolder0783.Invoke(ultraGridBand.Columns["Severity"], global::Infragistics.Win.UltraWinGrid.Activation.Disabled);
			ColumnHiddenSetter.Invoke(ultraGridBand.Columns["Severity"], global::System.Convert.ToBoolean(0));
			ColumnHiddenSetter.Invoke(ultraGridBand.Columns["IsStyleCopRule"], true);
			ultraGridBand.Columns["IsStyleCopRule"].ExcludeFromColumnChooser = global::Infragistics.Win.UltraWinGrid.ExcludeFromColumnChooser.True;
			if (GridKeyChecker.Invoke(ultraGridBand.Columns, 
				"Languages"))
			{
				ColumnHiddenSetter.Invoke(ultraGridBand.Columns["Languages"], true);
				ultraGridBand.Columns["Languages"].ExcludeFromColumnChooser = global::Infragistics.Win.UltraWinGrid.ExcludeFromColumnChooser.True;
			}
			// All SeverityLevel values are walked in enum order, and num is how many there are.
			global::System.Array array = Enum.GetValues(typeof(global::TalreLio.CodeItRight.Sdk.Core.Rules.SeverityLevel));
			int num = array.Length;
			global::Infragistics.Win.ValueList valueList = null;
			// The value list is built only when the layout has no "Severity" list yet. Otherwise
			// the existing list is taken, and that is what gets set as the column's ValueList below.
			if (!GridKeyChecker.Invoke(e.Layout.ValueLists, 
				"Severity"))
			{
				// New list: each value whose ElementAttribute lookup by name returns non-null gets
				// one item, stored as the enum value and shown with the attribute's Text. A value
				// whose lookup returns null is skipped, so five enum values with one lacking an
				// attribute give four items.
				valueList = e.Layout.ValueLists.Add("Severity");
				valueList.DisplayStyle = global::Infragistics.Win.ValueListDisplayStyle.DisplayTextAndPicture;
				for (int i = 0; i < num; i++)
				{
					global::TalreLio.CodeItRight.Sdk.Core.Rules.ElementAttribute elementAttributeByName = 
						global::TalreLio.CodeItRight.Sdk.Core.Rules.ElementAttribute.GetElementAttributeByName(typeof(global::TalreLio.CodeItRight.Sdk.Core.Rules.SeverityLevel), 
						array.GetValue(i).ToString());
					if (elementAttributeByName != null)
					{
						string strToAdd = elementAttributeByName.Text;
						global::Infragistics.Win.ValueListItem valueListItem = valueList.ValueListItems.Add(global::System.Enum.ToObject(typeof(global::TalreLio.CodeItRight.Sdk.Core.Rules.SeverityLevel), 
							array.GetValue(i)), strToAdd);
					}
				}
			}
			else
			{
				// The existing list is reused as it is, so a repeated call adds no further items
				// to it.
				valueList = ultraGridLayout.ValueLists["Severity"];
			}
			ultraGridBand.Columns["Severity"].ValueList = valueList;
			ultraGridBand.Columns["Project"].Format = "g";
			ultraGridBand.Columns["Project"].CellAppearance.TextHAlign = global::Infragistics.Win.HAlign.Right;
			ultraGridBand.Columns["Project"].CellAppearance.TextVAlign = global::Infragistics.Win.VAlign.Middle;
			ultraGridBand.Columns["Project"].Width = 30;
			ultraGridBand.Columns["Project"].MinWidth = 140;
			ultraGridBand.Columns["Project"].Header.Enabled = true;
			ultraGridBand.Columns["File"].Format = "g";
			ultraGridBand.Columns["File"].CellAppearance.TextHAlign = global::Infragistics.Win.HAlign.Right;
			ultraGridBand.Columns["File"].CellAppearance.TextVAlign = global::Infragistics.Win.VAlign.Middle;
			ultraGridBand.Columns["File"].Width = 140;
			ultraGridBand.Columns["File"].MinWidth = 30;
			ultraGridBand.Columns["File"].Header.Enabled = true;
			// Category gets no Width or MinWidth here; its size comes from AutoSizeMode across all
			// rows in the band.
			ultraGridBand.Columns["Category"].Format = "g";
			ultraGridBand.Columns["Category"].CellAppearance.TextHAlign = global::Infragistics.Win.HAlign.Left;
			ultraGridBand.Columns["Category"].CellAppearance.TextVAlign = global::Infragistics.Win.VAlign.Middle;
			ultraGridBand.Columns["Category"].Header.Enabled = true;
			ultraGridBand.Columns["Category"].AutoSizeMode = global::Infragistics.Win.UltraWinGrid.ColumnAutoSizeMode.AllRowsInBand;
			ultraGridBand.Columns["ItemName"].Format = "g";
			ultraGridBand.Columns["ItemName"].Header.Caption = "Item";
			ultraGridBand.Columns["ItemName"].CellAppearance.TextHAlign = global::Infragistics.Win.HAlign.Left;
			ultraGridBand.Columns["ItemName"].CellAppearance.TextVAlign = global::Infragistics.Win.VAlign.Middle;
			ultraGridBand.Columns["ItemName"].Width = 130;
			ultraGridBand.Columns["ItemName"].MinWidth = 30;
			ultraGridBand.Columns["ItemName"].Header.Enabled = true;
			// Same comparer as the fixup path uses; LineNumber is also captioned Ln # and
			// right-aligned.
			ultraGridBand.Columns["LineNumber"].SortComparer = new RuleGridBase.CellTextComparer();
			ultraGridBand.Columns["LineNumber"].Header.Caption = "Ln #";
			ultraGridBand.Columns["LineNumber"].CellAppearance.TextHAlign = global::Infragistics.Win.HAlign.Right;
			ultraGridBand.Columns["LineNumber"].CellAppearance.TextVAlign = global::Infragistics.Win.VAlign.Middle;
			ultraGridBand.Columns["LineNumber"].Width = 80;
			ultraGridBand.Columns["LineNumber"].MinWidth = 20;
			ultraGridBand.Columns["LineNumber"].Header.Enabled = true;
			ultraGridBand.Columns["LineNumber"].AutoSizeMode = global::Infragistics.Win.UltraWinGrid.ColumnAutoSizeMode.AllRowsInBand;
			ultraGridBand.Columns["ID"].Format = "g";
			ultraGridBand.Columns["ID"].Header.Caption = "ID";
			ultraGridBand.Columns["ID"].CellAppearance.TextHAlign = global::Infragistics.Win.HAlign.Right;
			ultraGridBand.Columns["ID"].CellAppearance.TextVAlign = global::Infragistics.Win.VAlign.Middle;
			ultraGridBand.Columns["ID"].Width = 80;
			ultraGridBand.Columns["ID"].MinWidth = 20;
			ultraGridBand.Columns["ID"].Header.Enabled = true;
			ultraGridBand.Columns["ID"].AutoSizeMode = global::Infragistics.Win.UltraWinGrid.ColumnAutoSizeMode.AllRowsInBand;
			ultraGridBand.Columns["ItemType"].Format = "g";
			ultraGridBand.Columns["ItemType"].Header.Caption = "Type";
			// ItemType gets "Type" both as its caption and as its ColumnChooserCaption.
			ultraGridBand.Columns["ItemType"].ColumnChooserCaption = "Type";
			ultraGridBand.Columns["ItemType"].CellAppearance.TextHAlign = global::Infragistics.Win.HAlign.Left;
			ultraGridBand.Columns["ItemType"].CellAppearance.TextVAlign = global::Infragistics.Win.VAlign.Middle;
			ultraGridBand.Columns["ItemType"].Width = 80;
			ultraGridBand.Columns["ItemType"].MinWidth = 20;
			ultraGridBand.Columns["ItemType"].AutoSizeMode = global::Infragistics.Win.UltraWinGrid.ColumnAutoSizeMode.AllRowsInBand;
			ultraGridBand.Columns["Author"].Format = "g";
			ultraGridBand.Columns["Author"].CellAppearance.TextHAlign = global::Infragistics.Win.HAlign.Right;
			ultraGridBand.Columns["Author"].CellAppearance.TextVAlign = global::Infragistics.Win.VAlign.Middle;
			ultraGridBand.Columns["Author"].Width = 120;
			ultraGridBand.Columns["Author"].MinWidth = 120;
			ultraGridBand.Columns["Author"].Header.Enabled = true;
			ultraGridBand.Columns["Email"].Format = "g";
			ultraGridBand.Columns["Email"].CellAppearance.TextHAlign = global::Infragistics.Win.HAlign.Right;
			ultraGridBand.Columns["Email"].CellAppearance.TextVAlign = global::Infragistics.Win.VAlign.Middle;
			ultraGridBand.Columns["Email"].Width = 100;
			ultraGridBand.Columns["Email"].MinWidth = 100;
			ultraGridBand.Columns["Email"].Header.Enabled = true;
			ultraGridBand.Columns["Url"].Format = "g";
			ultraGridBand.Columns["Url"].CellAppearance.TextHAlign = global::Infragistics.Win.HAlign.Right;
			ultraGridBand.Columns["Url"].CellAppearance.TextVAlign = global::Infragistics.Win.VAlign.Middle;
			ultraGridBand.Columns["Url"].Width = 100;
			ultraGridBand.Columns["Url"].MinWidth = 100;
			ultraGridBand.Columns["Url"].Header.Enabled = true;
			// SeverityImage is created only when absent. It must exist before the VisiblePosition
			// block below, which indexes it with no guard. The new column has the key
			// SeverityImage, the caption Severity, holds strings, and centres both its text and
			// its image.
			if (!GridKeyChecker.Invoke(ultraGridBand.Columns, 
				"SeverityImage"))
			{
				global::Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn = 
					ultraGridBand.Columns.Add("SeverityImage", "Severity");
				ultraGridColumn.DataType = typeof(string);
				InstanceHolder0783.Invoke(ultraGridColumn, global::Infragistics.Win.UltraWinGrid.Activation.Disabled);
				// Convert.ToBoolean(0) is false, the same argument the visible columns above
				// receive.
				ColumnHiddenSetter.Invoke(ultraGridColumn, global::System.Convert.ToBoolean(0));
				ultraGridColumn.CellAppearance.TextHAlign = global::Infragistics.Win.HAlign.Center;
				ultraGridColumn.CellAppearance.TextVAlign = global::Infragistics.Win.VAlign.Middle;
				ultraGridColumn.CellAppearance.ImageHAlign = global::Infragistics.Win.HAlign.Center;
				ultraGridColumn.CellAppearance.ImageVAlign = global::Infragistics.Win.VAlign.Middle;
				ultraGridColumn.AutoSizeMode = global::Infragistics.Win.UltraWinGrid.ColumnAutoSizeMode.AllRowsInBand;
				ultraGridColumn.Header.Enabled = true;
				ultraGridColumn.Style = global::Infragistics.Win.UltraWinGrid.ColumnStyle.Default;
				// The value list is filled only for a column created here; a SeverityImage column
				// that already existed is not passed to PopulateSeverityValueList on this path.
				PopulateSeverityValueList(ultraGridLayout, ultraGridColumn);
			}
			// The visible order is set through Header.VisiblePosition with gapped numbers: 0, 1, 2, 3,
			// 4, 6, 8, 10, 18, 20 and so on. The gaps leave room for other columns to slot in
			// between without renumbering. Only the relative order of these numbers matters.
			ultraGridBand.Columns["ItemName"].Header.VisiblePosition = 0;
			ultraGridBand.Columns["LineNumber"].Header.VisiblePosition = 1;
			ultraGridBand.Columns["ItemType"].Header.VisiblePosition = 2;
			ultraGridBand.Columns["ID"].Header.VisiblePosition = 3;
			ultraGridBand.Columns["Title"].Header.VisiblePosition = 4;
			ultraGridBand.Columns["Category"].Header.VisiblePosition = 6;
			ultraGridBand.Columns["SeverityImage"].Header.VisiblePosition = 8;
			ultraGridBand.Columns["Severity"].Header.VisiblePosition = 10;
			ultraGridBand.Columns["File"].Header.VisiblePosition = 18;
			ultraGridBand.Columns["Project"].Header.VisiblePosition = 20;
			ultraGridBand.Columns["ViolationDescription"].Header.VisiblePosition = 22;
			ultraGridBand.Columns["Author"].Header.VisiblePosition = 24;
			ultraGridBand.Columns["Email"].Header.VisiblePosition = 26;
			ultraGridBand.Columns["Url"].Header.VisiblePosition = 28;
			// The band header appearance is set the same way in the loaded-layout path, so both
			// paths end with this band setting in the same state.
			ultraGridBand.ColHeadersVisible = true;
			ultraGridBand.Header.Appearance = ultraGridBand.Layout.CaptionAppearance;
			// A single-band view with the Outlook-style group-by area; together with AllowGroupBy
			// set just below, rows can be grouped by column.
			ultraGridLayout.ViewStyle = global::Infragistics.Win.UltraWinGrid.ViewStyle.SingleBand;
			ultraGridLayout.ViewStyleBand = global::Infragistics.Win.UltraWinGrid.ViewStyleBand.OutlookGroupBy;
			ultraGridLayout.ScrollStyle = global::Infragistics.Win.UltraWinGrid.ScrollStyle.Immediate;
			ultraGridLayout.Override.AllowGroupBy = global::Infragistics.Win.DefaultableBoolean.True;
			// Row, cell and column selection are turned off with None, and only the one set
			// through SelectTypeRow allows Single. Together with RowSelect on cell click, this keeps the
			// grid to one selection at a time.
			ultraGridLayout.Override.SelectTypeCell = global::Infragistics.Win.UltraWinGrid.SelectType.None;
			ultraGridLayout.Override.SelectTypeCol = global::Infragistics.Win.UltraWinGrid.SelectType.None;
			ultraGridLayout.Override.SelectTypeGroupByRow = global::Infragistics.Win.UltraWinGrid.SelectType.None;
			ultraGridLayout.Override.SelectTypeRow = global::Infragistics.Win.UltraWinGrid.SelectType.Single;
			// Clicking a header sorts by that column alone, replacing any earlier sort column.
			ultraGridLayout.Override.HeaderClickAction = global::Infragistics.Win.UltraWinGrid.HeaderClickAction.SortSingle;
			ultraGridLayout.Override.BorderStyleRow = global::Infragistics.Win.UIElementBorderStyle.Dotted;
			ultraGridLayout.Override.BorderStyleCell = global::Infragistics.Win.UIElementBorderStyle.Dotted;
			// Rows cannot be deleted from the grid, and rows and cells are drawn with dotted
			// borders.
			ultraGridLayout.Override.AllowDelete = global::Infragistics.Win.DefaultableBoolean.False;
			ultraGridLayout.Override.CellClickAction = global::Infragistics.Win.UltraWinGrid.CellClickAction.RowSelect;
			ultraGridLayout.Override.HeaderAppearance.FontData.Bold = global::Infragistics.Win.DefaultableBoolean.True;
			// Column widths can be dragged freely, bounded below by the MinWidth values set above.
			ultraGridLayout.Override.AllowColSizing = global::Infragistics.Win.UltraWinGrid.AllowColSizing.Free;
			ultraGridLayout.RowConnectorStyle = global::Infragistics.Win.UltraWinGrid.RowConnectorStyle.Dotted;
			// Row filters apply across all rows of the band.
			ultraGridLayout.Override.RowFilterMode = global::Infragistics.Win.UltraWinGrid.RowFilterMode.AllRowsInBand;
			// The row selector header carries the column chooser button, which is where the
			// ExcludeFromColumnChooser settings above take effect.
			ultraGridLayout.Override.RowSelectorHeaderStyle = global::Infragistics.Win.UltraWinGrid.RowSelectorHeaderStyle.ColumnChooserButton;
			this.DisplayLayout.Override.RowSelectors = global::Infragistics.Win.DefaultableBoolean.True;
			global::Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn2;
			// Runs last so it also reaches columns added above, such as SeverityImage: every
			// column header in band 0 gets a transparent background alpha, and the enumerator is
			// disposed by the using block.
			using (global::Infragistics.Win.UltraWinGrid.ColumnEnumerator enumerator = 
				ultraGridBand.Columns.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					ultraGridColumn2 = enumerator.Current;
					ultraGridColumn2.Header.Appearance.BackColorAlpha = global::Infragistics.Win.Alpha.Transparent;
				}
			}
		}
	}
}
