/*
 * Lets the user edit a table of member names, each paired with fixed summary text that replaces
 * the generated summary for that name. The constructor builds the controls and binds the grid to a
 * DataTable made from the configuration's SummaryOverrides. It rebinds whenever the options dialog
 * reports a new configuration. Grid edits stay in that DataTable until Refresh runs: it commits
 * the active row, reads every row back through GetOverrides, and rewrites the overrides of the
 * configuration held in the field. Arrow keys are remapped so that moving between cells keeps
 * editing, and resizing stretches the grid to fill the panel.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

using TalreLio.GhostDoc;

using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

namespace DocumentationMaintenance {
    internal class SummaryOverridePanel : UserControl, IDescribable {
        /// <summary>
        /// The text Description2 hands out; it is independent of the loaded configuration.
        /// </summary>
        private const string
            Description = "Dictionaries";

        private Label summaryOverrideLabel;
        private PictureBox hintPictureBox;
        private DevComponents.DotNetBar.SuperTooltip superTooltip;
        private DevComponents.DotNetBar.SuperTooltipInfo hintTooltipInfo;
        private UltraGrid overridesGrid;
        /// <summary>
        /// Refresh writes into this configuration. The constructor sets it, and each
        /// ConfigurationChanged replaces it, even when the new one has no SummaryOverrides and the
        /// grid keeps showing older rows.
        /// </summary>
        private RuleConfiguration
            configuration;
        private Container components;

        /// <summary>
        /// The dialog is used only to subscribe to ConfigurationChanged. The configuration must be
        /// non-null, because LoadConfiguration reads its SummaryOverrides straight away.
        /// </summary>
        public SummaryOverridePanel(OptionsDialog optionsDialog,
                RuleConfiguration configuration) {
            // The field is set before InitializeComponent, but LoadConfiguration must run after it
            // because it binds to overridesGrid, which InitializeComponent creates.
            this.configuration = configuration;
            InitializeComponent();
            LoadConfiguration(configuration);
            // A changed configuration rebinds the grid and becomes the one Refresh writes into.
            optionsDialog.ConfigurationChanged +=
                new RuleConfigurationAction(
                OnConfigurationChanged);
            // Resources.Customizer is static, so these prompt and title strings apply to every
            // UltraGrid in the process, not only this panel.
            Infragistics.Shared.ResourceCustomizer customizer = Infragistics.Win.UltraWinGrid.Resources.Customizer;
            customizer.SetCustomizedString("DeleteSingleRowPrompt",
                "You have selected 1 row for deletion." + 
                "\nChoose Yes to delete the row or No to exit.");
            // This message appears when a row cannot be committed, such as an empty cell or a
            // repeated Member Name rejected by the constraints set in CreateOverridesTable.
            customizer.SetCustomizedString(
                "DataErrorRowUpdateUnableToUpdateRow", 
                "Unable to update the row: {0}");
            // Both message box titles use the same application name string, so the error prompt
            // and the delete prompt share a caption.
            customizer.SetCustomizedString("DataErrorMessageTitle",
                TalreLio.GhostDoc.Platform.GhostDoc.VersionIndependentName);
            customizer.SetCustomizedString("DeleteSingleRowMessageTitle",
                TalreLio.GhostDoc.Platform.GhostDoc.VersionIndependentName);
        }

        public string Description2() {
            return Description;
        }

        /// <summary>
        /// Components are released only on an explicit Dispose, not from a finalizer. The base call
        /// then disposes the child controls added in InitializeComponent.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if(disposing) {
                if(components != null) {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls in designer style. BeginInit and SuspendLayout hold off grid setup
        /// and layout until every property is set, and EndInit with ResumeLayout(false) releases
        /// them without forcing a layout pass. The label and hint icon both start at x = 18;
        /// OnPanelResize then moves the icon to the grid's right edge. The grid's 402 by 295 size
        /// is replaced by OnPanelResize once the filled panel is sized. Column setup waits for
        /// InitializeLayout, which fires when LoadConfiguration assigns a DataSource.
        /// </summary>
        private void InitializeComponent() {
            summaryOverrideLabel = new Label();
            hintPictureBox = new PictureBox();
            superTooltip = new DevComponents.DotNetBar.SuperTooltip();
            overridesGrid = new UltraGrid();
            ((ISupportInitialize)overridesGrid).BeginInit();
            overridesGrid.SuspendLayout();
            SuspendLayout();
            summaryOverrideLabel.AutoSize = true;
            summaryOverrideLabel.Location = new Point(18, 10);
            summaryOverrideLabel.Name = "SummaryOverrideLabel";
            summaryOverrideLabel.Size = new Size(57, 17);
            summaryOverrideLabel.TabIndex = 4;
            summaryOverrideLabel.Text = "Summary Override:";
            hintPictureBox.Location = new Point(18, 9);
            hintPictureBox.Name = "HintPictureBox";
            hintPictureBox.Size = new Size(16, 16);
            hintPictureBox.SizeMode = PictureBoxSizeMode.Zoom;
            hintPictureBox.Image = UiResources.Hint;
            hintTooltipInfo = new DevComponents.DotNetBar.SuperTooltipInfo();
            hintTooltipInfo.FooterVisible = false;
            hintTooltipInfo.HeaderText = " ";
            hintTooltipInfo.HeaderVisible = true;
            hintTooltipInfo.BodyText =
                "<p>Provides a mechanism for specific commonly used member names to generate " +
                "predefined Summary instead of the auto-generated Summary. Member Name is case " + 
                "sensitive.<br /><br />For example, Member Name: \"MyLogger\"; Summary: " +
                "\"Reference to the standard logging component.\" will override auto-generated " +
                "content and produce the following Summary:<br /><br />/// &lt;summary&gt;<br />" +
                "/// Reference to the standard logging component.<br />/// " + 
                "&lt;/summary&gt;<br />private readonly MyLogger;</p>";
            superTooltip.SetSuperTooltip(hintPictureBox, hintTooltipInfo);
            superTooltip.AntiAlias = false;
            superTooltip.DefaultFont = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            superTooltip.LicenseKey = "F962CEC7-CD8F-4911-A9E9-CAB39962FC1F";
            overridesGrid.Cursor = Cursors.Default;
            overridesGrid.Font = new Font("Tahoma", 8.25F);
            overridesGrid.Location = new Point(18, 31);
            overridesGrid.Name = "PropertyUlrtaGrid";
            overridesGrid.Size = new Size(402, 295);
            overridesGrid.TabIndex = 5;
            overridesGrid.InitializeLayout += new InitializeLayoutEventHandler(OnGridInitializeLayout);
            overridesGrid.KeyDown += new KeyEventHandler(OnGridKeyDown);
            Controls.Add(summaryOverrideLabel);
            Controls.Add(hintPictureBox);
            Controls.Add(overridesGrid);
            Dock = DockStyle.Fill;
            Font = new Font("Tahoma", 8.25F);
            Name = "DictionariesPanel";
            Size = new Size(424, 280);
            Resize += new EventHandler(OnPanelResize);
            AutoScaleMode = AutoScaleMode.Font;
            AutoScaleDimensions = new SizeF(6F, 13F);
            ((ISupportInitialize)overridesGrid).EndInit();
            overridesGrid.ResumeLayout(false);
            ResumeLayout(false);
        }

        /// <summary>
        /// Stores the new configuration before loading so that Refresh writes into it. If its
        /// SummaryOverrides is null, the grid still shows the previous rows.
        /// </summary>
        private void OnConfigurationChanged(RuleConfiguration configuration) {
            this.configuration = configuration;
            LoadConfiguration(configuration);
        }

        private void OnGridKeyDown(object sender,
                KeyEventArgs e) {
            // Only the four arrow keys are remapped; every other key reaches the grid unchanged.
            switch(e.KeyCode) {
                case Keys.Up: {
                    // Leaving edit mode first commits the current cell before moving. Setting
                    // Handled stops the grid's own arrow handling, so the new cell opens for
                    // editing.
                    overridesGrid.PerformAction(UltraGridAction.ExitEditMode, false, false);
                    overridesGrid.PerformAction(UltraGridAction.AboveCell, false, false);
                    e.Handled = true;
                    overridesGrid.PerformAction(UltraGridAction.EnterEditMode, false, false);
                    break;
                }
                // Mirrors the Up case one row lower.
                case Keys.Down: {
                    overridesGrid.PerformAction(UltraGridAction.ExitEditMode, false, false);
                    overridesGrid.PerformAction(UltraGridAction.BelowCell, false, false);
                    e.Handled = true;
                    overridesGrid.PerformAction(UltraGridAction.EnterEditMode, false, false);
                    break;
                }
                case Keys.Right: {
                    overridesGrid.PerformAction(UltraGridAction.ExitEditMode, false, false);
                    // Tab-order moves wrap to the next row at the end of a row, unlike Up and
                    // Down.
                    overridesGrid.PerformAction(UltraGridAction.NextCellByTab, false, false);
                    e.Handled = true;
                    overridesGrid.PerformAction(UltraGridAction.EnterEditMode, false, false);
                    break;
                }
                // Mirrors Right in reverse tab order, so at the start of a row it goes back to the
                // last cell of the previous row.
                case Keys.Left: {
                    overridesGrid.PerformAction(UltraGridAction.ExitEditMode, false, false);
                    overridesGrid.PerformAction(UltraGridAction.PrevCellByTab, false, false);
                    e.Handled = true;
                    overridesGrid.PerformAction(UltraGridAction.EnterEditMode, false, false);
                    break;
                }
            }
        }

        /// <summary>
        /// Runs on every panel resize, including the first sizing under Dock.Fill. The grid has no
        /// right margin because its width is Width minus Left. For example, a 424 by 280 panel with
        /// DPI(10) giving 10 yields a 406 by 239 grid, and the 16-pixel icon lands at 18 + 406 - 16
        /// = 408.
        /// </summary>
        private void OnPanelResize(object sender, EventArgs e) {
            // The grid stretches to the right and bottom edges, leaving a DPI-scaled margin below
            // it.
            overridesGrid.Size = new Size(Width - overridesGrid.Left,
                Height - overridesGrid.Top - 
                TalreLio.Core.Utils.ControlScale.DPI(10));
            // Keeps the hint icon flush with the grid's right edge, level with the label.
            hintPictureBox.Left = overridesGrid.Left + overridesGrid.Width - hintPictureBox.Width;
            hintPictureBox.Top = summaryOverrideLabel.Top;
            // The tooltip box keeps a fixed 280 by 220 size scaled for DPI, whatever the panel
            // size; it is only recomputed here.
            hintTooltipInfo.CustomSize = new Size(TalreLio.Core.Utils.ControlScale.DPI(280),
                TalreLio.Core.Utils.ControlScale.DPI(220));
        }

        /// <summary>
        /// Runs each time the grid lays out a new data source, so every rebind in LoadConfiguration
        /// reapplies these settings. It expects band 0 to have columns named exactly "Member Name"
        /// and "Summary", as CreateOverridesTable creates them.
        /// </summary>
        private void OnGridInitializeLayout(object sender,
                InitializeLayoutEventArgs e) {
            UltraGridLayout layout = e.Layout;
            UltraGridBand band = layout.Bands[0];
            layout.TabNavigation = TabNavigation.NextControl;
            layout.Scrollbars = Scrollbars.Automatic;
            layout.MaxColScrollRegions = 1;
            layout.MaxRowScrollRegions = 1;
            UltraGridColumn nameColumn = band.Columns["Member Name"];
            nameColumn.AutoSizeMode = ColumnAutoSizeMode.AllRowsInBand;
            nameColumn.Format = "g";
            nameColumn.CellAppearance.TextHAlign = HAlign.Left;
            nameColumn.CellAppearance.TextVAlign = VAlign.Middle;
            nameColumn.Header.Caption = " Member Name";
            nameColumn.Header.Appearance.TextHAlign = HAlign.Center;
            nameColumn.Header.Fixed = true;
            // Integer division comes first. For a 402-pixel grid this gives 134 here and 134 * 2 =
            // 268 below. AutoFitStyle.ResizeAllColumns later scales both to fit.
            nameColumn.Width = overridesGrid.Width / 3;
            // Auto-fit can shrink either column, but not below 60 pixels.
            nameColumn.MinWidth = 60;
            UltraGridColumn summaryColumn = band.Columns["Summary"];
            summaryColumn.AutoSizeMode = ColumnAutoSizeMode.AllRowsInBand;
            summaryColumn.CellAppearance.TextHAlign = HAlign.Left;
            summaryColumn.CellAppearance.TextVAlign = VAlign.Middle;
            summaryColumn.Header.Caption = " Summary";
            summaryColumn.Header.Appearance.TextHAlign = HAlign.Center;
            summaryColumn.Header.Fixed = true;
            summaryColumn.Width = overridesGrid.Width / 3 * 2;
            summaryColumn.MinWidth = 60;
            // Member Name is shown first, whatever order the bound table uses.
            band.Columns["Member Name"].Header.VisiblePosition = 1;
            band.Columns["Summary"].Header.VisiblePosition = 2;
            band.ColHeadersVisible = true;
            layout.AutoFitStyle = AutoFitStyle.ResizeAllColumns;
            layout.ViewStyle = ViewStyle.SingleBand;
            layout.ViewStyleBand = ViewStyleBand.Horizontal;
            // New overrides are typed into a blank template row at the bottom. It becomes a
            // DataTable row only when committed, which is when the table's constraints check it.
            layout.Override.AllowAddNew = AllowAddNew.TemplateOnBottom;
            layout.Override.AllowDelete = DefaultableBoolean.True;
            layout.Override.AllowUpdate = DefaultableBoolean.True;
            // Sorting by a header reorders only the grid's view; GetOverrides still reads rows in
            // DataTable order.
            layout.Override.HeaderClickAction = HeaderClickAction.SortSingle;
            band.Override.CellAppearance.BorderColor = SystemColors.ControlLight;
            band.Override.RowAppearance.BorderColor = SystemColors.ControlDark;
            band.Override.RowSelectorAppearance.BackColor = SystemColors.Control;
            // The active row is painted pale yellow (RGB 255, 255, 192), so the row being edited
            // stands out.
            e.Layout.Override.ActiveRowAppearance.BackColor = Color.FromArgb(255, 255, 192);
            layout.ScrollStyle = ScrollStyle.Immediate;
            band.Override.SelectTypeRow = SelectType.Single;
            band.Override.SelectTypeCol = SelectType.None;
            layout.Override.BorderStyleCell = UIElementBorderStyle.Dotted;
            layout.Override.BorderStyleRow = UIElementBorderStyle.Dotted;
            layout.Override.CellMultiLine = DefaultableBoolean.True;
            // A click enters edit mode with the cell text selected, so typing replaces the whole
            // value.
            layout.Override.CellClickAction = CellClickAction.EditAndSelectText;
            layout.Override.AllowColMoving = AllowColMoving.WithinGroup;
            layout.Override.AllowColSizing = AllowColSizing.Free;
            layout.RowConnectorStyle = RowConnectorStyle.Dotted;
            layout.RowConnectorColor = SystemColors.ControlDark;
            overridesGrid.UseOsThemes = DefaultableBoolean.True;
            Infragistics.Win.Appearance appearance = new Infragistics.Win.Appearance();
            appearance.BackColor = SystemColors.Window;
            appearance.BorderColor = SystemColors.ControlDark;
            layout.Appearance = appearance;
            layout.Override.AllowGroupBy = DefaultableBoolean.False;
            // Clears the header background fill of every column in the band, not only the two
            // configured above.
            for(int count = band.Columns.Count, index = 0;
                    index < count; index++) {
                band.Columns[index].Header.Appearance.BackColorAlpha = Alpha.Transparent;
            }
            band.ColHeaderLines = 1;
            // Fixed sizing keeps each row at DefaultRowHeight, so multi-line summaries do not make
            // their rows grow.
            band.Override.RowSizing = RowSizing.Fixed;
            band.Override.CellMultiLine = DefaultableBoolean.True;
            band.Override.RowSelectorWidth = TalreLio.Core.Utils.ControlScale.DPI(18);
            band.Override.MinRowHeight = TalreLio.Core.Utils.ControlScale.DPI(12);
            band.Override.DefaultRowHeight = TalreLio.Core.Utils.ControlScale.DPI(18);
            // The stock row-selector glyphs are rescaled to match the DPI-scaled selector width
            // and row height above.
            RowSelectorImageInfo images = layout.RowSelectorImages;
            images.ActiveRowImage =
                TalreLio.Core.Utils.ControlScale.ResizeRowSelectorImage(images.ActiveRowImage);
            images.AddNewRowImage =
                TalreLio.Core.Utils.ControlScale.ResizeRowSelectorImage(images.AddNewRowImage);
            images.DataChangedImage =
                TalreLio.Core.Utils.ControlScale.ResizeRowSelectorImage(images.DataChangedImage);
            images.ActiveAndDataChangedImage =
                TalreLio.Core.Utils.ControlScale.ResizeRowSelectorImage(images.ActiveAndDataChangedImage);
            images.ActiveAndAddNewRowImage =
                TalreLio.Core.Utils.ControlScale.ResizeRowSelectorImage(images.ActiveAndAddNewRowImage);
            // This later assignment replaces NextControl, so Tab moves between cells.
            layout.TabNavigation = TabNavigation.NextCell;
        }

        /// <summary>
        /// Replaces every stored override with the grid's current rows. An unbound grid leaves the
        /// overrides empty.
        /// </summary>
        public void Refresh() {
            SummaryOverrides overrides = configuration.SummaryOverrides;

            if(overrides != null) {
                // Clearing before copying makes rows deleted in the grid disappear from the
                // overrides. When SummaryOverrides is null, nothing is written and the grid's
                // edits are not read.
                overrides.Clear();
                NameValueCollection values = GetOverrides();

                if(values != null) {
                    // Names are unique in the table, so each key carries exactly one summary.
                    foreach(string name in values.AllKeys) {
                        overrides.Include(name, values[name]);
                    }
                }
            }
        }

        /// <summary>
        /// If SummaryOverrides is null, the grid keeps whatever it was bound to before.
        /// </summary>
        private void LoadConfiguration(RuleConfiguration configuration) {
            SummaryOverrides overrides = configuration.SummaryOverrides;

            if(overrides != null) {
                // Assigning a new DataSource replaces the previous table together with any edits
                // not yet copied by Refresh. It also raises InitializeLayout, which reapplies the
                // column setup.
                overridesGrid.DataSource = CreateOverridesTable(overrides.GetIncluded());
            }
        }

        /// <summary>
        /// Builds a new two-column table from the name and summary pairs. A null collection yields
        /// an empty table that still accepts rows added through the grid.
        /// </summary>
        private DataTable CreateOverridesTable(NameValueCollection values) {
            DataTable table = new DataTable();
            // Case-sensitive matching makes "Logger" and "logger" separate names, as the hint text
            // promises. It also lets both pass the unique constraint below.
            table.CaseSensitive = true;
            DataColumn nameColumn = table.Columns.Add("Member Name");
            // A row missing either value, or repeating a name, fails its constraint when the row
            // is committed.
            nameColumn.AllowDBNull = false;
            nameColumn.DataType = typeof(string);
            nameColumn.Unique = true;
            DataColumn summaryColumn = table.Columns.Add("Summary");
            summaryColumn.AllowDBNull = false;
            summaryColumn.DataType = typeof(string);

            if(values != null) {
                // Enumerating a NameValueCollection yields keys. A key added more than once
                // returns its values joined by commas.
                foreach(string name in values) {
                    DataRow row = table.NewRow();
                    row["Member Name"] = name;
                    // A name whose value is null breaks AllowDBNull and makes Rows.Add throw, so
                    // the collection must hold a summary for each name.
                    row["Summary"] = values[name];
                    table.Rows.Add(row);
                }
            }

            return table;
        }

        private NameValueCollection GetOverrides() {
            // Created up front so that callers always get a collection, which is empty when the
            // grid has no DataTable.
            NameValueCollection values = new NameValueCollection();

            // The active row's pending edits are pushed into the DataTable first. Without this, a
            // cell still being edited would be lost.
            if(overridesGrid.ActiveRow != null) {
                overridesGrid.ActiveRow.Update();
            }
            // The cast gives null when the grid was never bound, for example when the first
            // configuration had no SummaryOverrides. The empty collection is then returned.
            DataTable table = overridesGrid.DataSource as DataTable;

            if(table != null) {
                DataRowCollection rows = table.Rows;

                if(rows != null) {
                    for(int count = rows.Count,
                            index = 0; index < count; index++) {
                        DataRow row = rows[index];
                        string name = row["Member Name"].ToString();
                        values.Add(name, row["Summary"].ToString());
                    }
                }
            }

            return values;
        }
    }
}
