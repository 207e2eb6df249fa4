/*
 * Sets up a rule-update grid, resources, rule records, a rule list and a subscription wizard page.
 * RuleGrid lays out a "Name" column and an "Update" column when its layout initializes. It turns a
 * click on a read-only cell into a single whole-row selection. An attempt to edit the Update cell
 * expands the row instead. RuleUpdateCollection holds RuleInfo items and finds them by full name,
 * ignoring case. Resources2 loads an icon and a bitmap through one shared ResourceManager.
 */
namespace RuleUpdates
{
	internal sealed class RuleGrid : global::Infragistics.Win.UltraWinGrid.UltraGrid
	{
		/// <summary>
		/// Registers the three grid event handlers and turns on optimized double buffering to
		/// reduce flicker on repaint.
		/// </summary>
		public RuleGrid()
		{
			this.SetStyle(global::System.Windows.Forms.ControlStyles.OptimizedDoubleBuffer, true);
			this.InitializeLayout += new global::Infragistics.Win.UltraWinGrid.InitializeLayoutEventHandler(this.OnInitializeLayout);
			this.BeforeEnterEditMode += new global::System.ComponentModel.CancelEventHandler(this.OnBeforeEnterEditMode);
			this.AfterCellActivate += new global::Infragistics.Win.UltraWinGrid.CellEventHandler(this.OnAfterCellActivate);
		}
		/// <summary>
		/// When the activated cell's column is read-only, the grid repaints and the cell's row
		/// becomes the only selected row and the active row. A click on a read-only column
		/// therefore acts as a single-row pick.
		/// </summary>
		private void OnAfterCellActivate(object sender, global::Infragistics.Win.UltraWinGrid.CellEventArgs e)
		{
			global::Infragistics.Win.UltraWinGrid.UltraGridCell ultraGridCell = e.Cell;
			if (ultraGridCell.Column.IsReadOnly)
			{
				this.Refresh();
				global::Infragistics.Win.UltraWinGrid.UltraGridRow activeRow = ultraGridCell.Row;
				if (activeRow != null)
				{
					// Clearing first keeps the selection to exactly one row, which matches
					// SelectTypeRow being Single in the layout.
					this.Selected.Rows.Clear();
					this.Selected.Rows.Add(activeRow);
					this.ActiveRow = activeRow;
				}
			}
		}
		/// <summary>
		/// Edit mode on any column keyed "Update" (any letter case) is always cancelled; the active
		/// row, when there is one, is expanded instead. Other columns enter edit mode normally.
		/// </summary>
		private void OnBeforeEnterEditMode(object sender, global::System.ComponentModel.CancelEventArgs e)
		{
			if (global::System.String.Compare(this.ActiveCell.Column.Key, "Update", true, global::System.Globalization.CultureInfo.CurrentCulture) == 0)
			{
				e.Cancel = true;
				if (this.ActiveRow != null)
				{
					this.ActiveRow.IsExpanded = true;
				}
			}
		}
		/// <summary>
		/// Configures band 0 only. If any step throws, the settings after it are skipped and the
		/// exception goes to UpdateCheckProgram.LogException rather than reaching the grid.
		/// </summary>
		private void OnInitializeLayout(object sender, global::Infragistics.Win.UltraWinGrid.InitializeLayoutEventArgs e)
		{
			try
			{
				global::Infragistics.Win.UltraWinGrid.UltraGridLayout layout = e.Layout;
				global::Infragistics.Win.UltraWinGrid.UltraGridBand band = layout.Bands[0];
				layout.TabNavigation = global::Infragistics.Win.UltraWinGrid.TabNavigation.NextControl;
				layout.Scrollbars = global::Infragistics.Win.UltraWinGrid.Scrollbars.Automatic;
				layout.MaxColScrollRegions = 1;
				layout.MaxRowScrollRegions = 1;
				global::Infragistics.Win.UltraWinGrid.UltraGridColumn column = null;
				column = band.Columns["Name"];
				column.Format = "g";
				column.CellAppearance.TextHAlign = global::Infragistics.Win.HAlign.Left;
				// Name cells cannot be edited, and a click on them selects the row.
				column.CellActivation = global::Infragistics.Win.UltraWinGrid.Activation.NoEdit;
				column.CellClickAction = global::Infragistics.Win.UltraWinGrid.CellClickAction.RowSelect;
				column.AutoSizeMode = global::Infragistics.Win.UltraWinGrid.ColumnAutoSizeMode.None;
				column.Width = 280;
				column.MinWidth = 60;
				column.Header.Caption = "Profile";
				// This position is later overwritten where the final column order is set.
				column.Header.VisiblePosition = 3;
				column.Header.Appearance.TextHAlign = global::Infragistics.Win.HAlign.Left;
				column = band.Columns["Update"];
				column.Format = "g";
				column.CellAppearance.TextHAlign = global::Infragistics.Win.HAlign.Center;
				column.AutoSizeMode = global::Infragistics.Win.UltraWinGrid.ColumnAutoSizeMode.None;
				column.Width = 100;
				column.MinWidth = 60;
				column.Header.VisiblePosition = 1;
				column.Header.Appearance.TextHAlign = global::Infragistics.Win.HAlign.Left;
				// Clicks on the Update column still try to enter edit mode, which
				// OnBeforeEnterEditMode cancels and turns into a row expand.
				column.CellClickAction = global::Infragistics.Win.UltraWinGrid.CellClickAction.Edit;
				// These two assignments decide the final order: Name at position 1, then Update at
				// position 2.
				band.Columns["Name"].Header.VisiblePosition = 1;
				band.Columns["Update"].Header.VisiblePosition = 2;
				band.ColHeadersVisible = true;
				layout.AutoFitStyle = global::Infragistics.Win.UltraWinGrid.AutoFitStyle.ResizeAllColumns;
				layout.ViewStyle = global::Infragistics.Win.UltraWinGrid.ViewStyle.SingleBand;
				layout.ViewStyleBand = global::Infragistics.Win.UltraWinGrid.ViewStyleBand.OutlookGroupBy;
				layout.Override.HeaderClickAction = global::Infragistics.Win.UltraWinGrid.HeaderClickAction.SortSingle;
				layout.Override.AllowGroupBy = global::Infragistics.Win.DefaultableBoolean.True;
				band.Override.RowAppearance.BackColor = global::System.Drawing.SystemColors.Window;
				band.Override.RowAlternateAppearance.BackColor = global::System.Drawing.SystemColors.ControlLight;
				layout.ScrollStyle = global::Infragistics.Win.UltraWinGrid.ScrollStyle.Immediate;
				layout.Override.AllowColMoving = global::Infragistics.Win.UltraWinGrid.AllowColMoving.WithinGroup;
				layout.Override.AllowColSizing = global::Infragistics.Win.UltraWinGrid.AllowColSizing.Free;
				layout.Override.SelectTypeCell = global::Infragistics.Win.UltraWinGrid.SelectType.None;
				layout.Override.SelectTypeCol = global::Infragistics.Win.UltraWinGrid.SelectType.None;
				layout.Override.SelectTypeGroupByRow = global::Infragistics.Win.UltraWinGrid.SelectType.None;
				layout.Override.SelectTypeRow = global::Infragistics.Win.UltraWinGrid.SelectType.Single;
				layout.Override.BorderStyleRow = global::Infragistics.Win.UIElementBorderStyle.Solid;
				layout.Override.BorderStyleCell = global::Infragistics.Win.UIElementBorderStyle.Solid;
				layout.Override.AllowDelete = global::Infragistics.Win.DefaultableBoolean.False;
				layout.RowConnectorStyle = global::Infragistics.Win.UltraWinGrid.RowConnectorStyle.Dotted;
				layout.RowConnectorColor = global::System.Drawing.SystemColors.Control;
				this.UseOsThemes = global::Infragistics.Win.DefaultableBoolean.True;
				global::Infragistics.Win.Appearance appearance4 = new global::Infragistics.Win.Appearance();
				appearance4.ForeColor = global::System.Drawing.SystemColors.ControlText;
				appearance4.BackColor = global::System.Drawing.SystemColors.Control;
				layout.Appearance = appearance4;
				layout.GroupByBox.Hidden = true;
				layout.Override.RowSelectors = global::Infragistics.Win.DefaultableBoolean.False;
				// The column count is read once into i before the loop, and every column header in
				// band 0 gets a transparent background.
				for (int i = band.Columns.Count, i2 = 0; i2 < i; i2++)
				{
					global::Infragistics.Win.UltraWinGrid.UltraGridColumn column2 = band.Columns[i2];
					column2.Header.Appearance.BackColorAlpha = global::Infragistics.Win.Alpha.Transparent;
				}
				band.Override.RowSizing = global::Infragistics.Win.UltraWinGrid.RowSizing.Fixed;
				// Headers reuse the layout appearance set above, so they draw in ControlText on
				// Control like the grid background.
				band.Override.HeaderAppearance = band.Layout.Appearance;
				// Combined with RowSizing Fixed, rows stay 12 units tall and users cannot resize
				// them.
				band.Override.DefaultRowHeight = 12;
				band.ColHeaderLines = 1;
			}
			catch (global::System.Exception ex)
			{
				global::RuleUpdates.UpdateCheckProgram.LogException(ex);
			}
		}
	}
	[global::System.Diagnostics.DebuggerNonUserCode]
	[global::System.CodeDom.Compiler.GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
	internal sealed class Resources2
	{
		/// <summary>
		/// Created on first use of ResourceManager and then reused. It is looked up by this class's
		/// full name in its own assembly.
		/// </summary>
		private static global::System.Resources.ResourceManager resourceManager;
		/// <summary>
		/// Stays null until Culture is set. GetObject then falls back to the current UI culture.
		/// </summary>
		private static global::System.Globalization.CultureInfo resourceCulture;
		[global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Advanced)]
		internal static global::System.Resources.ResourceManager ResourceManager
		{
			get
			{
				if (global::System.Object.ReferenceEquals(global::RuleUpdates.Resources2.resourceManager, null))
				{
					global::System.Resources.ResourceManager resourceManager = new global::System.Resources.ResourceManager(typeof(global::RuleUpdates.Resources2).FullName, typeof(global::RuleUpdates.Resources2).Assembly);
					global::RuleUpdates.Resources2.resourceManager = resourceManager;
				}
				return global::RuleUpdates.Resources2.resourceManager;
			}
		}
		[global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Advanced)]
		internal static global::System.Globalization.CultureInfo Culture
		{
			get
			{
				return global::RuleUpdates.Resources2.resourceCulture;
			}
			set
			{
				global::RuleUpdates.Resources2.resourceCulture = value;
			}
		}
		internal static global::System.Drawing.Icon App
		{
			get
			{
				// A missing "App" entry makes GetObject return null, so this property returns null
				// rather than throwing.
				object @object = global::RuleUpdates.Resources2.ResourceManager.GetObject("App", global::RuleUpdates.Resources2.resourceCulture);
				return (global::System.Drawing.Icon)@object;
			}
		}
		internal static global::System.Drawing.Bitmap pleasewait
		{
			get
			{
				object @object = global::RuleUpdates.Resources2.ResourceManager.GetObject("pleasewait", global::RuleUpdates.Resources2.resourceCulture);
				return (global::System.Drawing.Bitmap)@object;
			}
		}
		internal Resources2()
		{
		}
	}
	/// <summary>
	/// Holds one rule's dotted full name, description, an enabled flag (false by default) and an
	/// ActiveStatus (Enabled by default). The flag and the status are set independently.
	/// </summary>
	internal sealed class RuleInfo
	{
		private string fullName;
		private string description;
		private bool enabled;
		private global::TalreLio.CodeItRight.Sdk.Core.Rules.ActiveStatus status = global::TalreLio.CodeItRight.Sdk.Core.Rules.ActiveStatus.Enabled;
		/// <summary>
		/// Returns the text after the last dot, so "A.B.Rule" gives a dot index of 3 and returns
		/// "Rule". With no dot, or only a leading dot (index 0, as in ".Rule"), the full name is
		/// returned unchanged. Null stays null.
		/// </summary>
		public string ShortName
		{
			get
			{
				if (this.fullName != null)
				{
					int num = this.fullName.LastIndexOf(".");
					if (num > 0)
					{
						return this.fullName.Substring(num + 1);
					}
				}
				return this.fullName;
			}
		}
		public string FullName
		{
			get
			{
				return this.fullName;
			}
		}
		public string Description
		{
			get
			{
				return this.description;
			}
		}
		public bool Enabled
		{
			get
			{
				return this.enabled;
			}
			set
			{
				this.enabled = value;
			}
		}
		public global::TalreLio.CodeItRight.Sdk.Core.Rules.ActiveStatus Status
		{
			get
			{
				return this.status;
			}
			set
			{
				this.status = value;
			}
		}
		public RuleInfo(string name, string description)
		{
			this.fullName = name;
			this.description = description;
		}
	}
}
namespace TalreLio.CodeItRight.UpdateCheck
{
	[global::System.Serializable]
	public sealed class RuleUpdateCollection : global::System.Collections.ArrayList
	{
		public RuleUpdateCollection()
		{
		}
		/// <summary>
		/// Scans in order and returns the index of the first RuleInfo whose FullName equals
		/// ruleName, ignoring case in the current culture. Returns -1 when nothing matches or the
		/// list is empty. Any element that is not a RuleInfo makes the cast throw. A string
		/// argument picks this overload instead of ArrayList's object-based IndexOf.
		/// </summary>
		public int IndexOf(string ruleName)
		{
			for (int i = 0; i < base.Count; i++)
			{
				global::RuleUpdates.RuleInfo ruleUpdate = (global::RuleUpdates.RuleInfo)base[i];
				if (string.Compare(ruleUpdate.FullName, ruleName, true, global::System.Globalization.CultureInfo.CurrentCulture) == 0)
				{
					return i;
				}
			}
			return -1;
		}
	}
}
namespace RuleUpdates
{
	internal class SubscriptionPage : global::TalreLio.CodeItRight.Gui.Wizards.CommonPage
	{
		/// <summary>
		/// The three message texts are shared constants for derived pages. The active and expired
		/// ones end without a date, so callers must append it.
		/// </summary>
		protected const string ActiveSubscriptionMessage = "Your Software Assurance and Support subscription is good through";
		protected const string ExpiredSubscriptionMessage = "Your Software Assurance and Support subscription expired on";
		protected const string MissingSubscriptionMessage = "Your Software Assurance subscription information was not found or the subscription has not been activated yet.";
		public SubscriptionPage()
		{
		}
	}
}
