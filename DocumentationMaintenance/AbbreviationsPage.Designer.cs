using TalreLio.GhostDoc;

namespace DocumentationMaintenance
{
	/// <summary>
	/// A control for editing the abbreviations rule.
	/// </summary>
	partial class AbbreviationsPage
	{
		/// <summary>
		/// The abbreviations category name.
		/// </summary>
		private const string CategoryName = "Abbreviations";

		/// <summary>
		/// Gets the category name.
		/// </summary>
		public string Description2()
		{
			{
				return AbbreviationsPage.CategoryName;
			}
		}

		#region Component Designer generated code

		private System.Windows.Forms.Label abbreviationsLabel;
		private System.Windows.Forms.PictureBox hintPicBox;
		private DevComponents.DotNetBar.SuperTooltip superTooltip;
		private DevComponents.DotNetBar.SuperTooltipInfo superTooltipInfo;
		private Infragistics.Win.UltraWinGrid.UltraGrid propertiesUlrtaGrid;
		private RuleConfiguration ruleConfiguration;

		private System.ComponentModel.Container components = null;
		
		public AbbreviationsPage(OptionsDialog form, RuleConfiguration rule)
		{
			ruleConfiguration = rule;
			InitializeComponent();
			LoadConfiguration(rule);
			form.ConfigurationChanged += ProppertyPropertyChanged;

			var resizer = Infragistics.Win.UltraWinGrid.Resources.Customizer;
			resizer.SetCustomizedString("DeleteSingleRowPrompt", "You have selected 1 property for deletion.\nChoose Yes to delete the property or No to exit.");
			resizer.SetCustomizedString("DataErrorRowUpdateUnableToUpdateRow", "Unable to update the property: {0}");
			resizer.SetCustomizedString("DataErrorMessageTitle", TalreLio.GhostDoc.Platform.GhostDoc.VersionIndependentName);
			resizer.SetCustomizedString("DeleteSingleRowMessageTitle", TalreLio.GhostDoc.Platform.GhostDoc.VersionIndependentName);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.abbreviationsLabel = new System.Windows.Forms.Label();
			this.hintPicBox = new System.Windows.Forms.PictureBox();
			this.superTooltip = new DevComponents.DotNetBar.SuperTooltip();
			this.propertiesUlrtaGrid = new Infragistics.Win.UltraWinGrid.UltraGrid();
			((System.ComponentModel.ISupportInitialize)(this.propertiesUlrtaGrid)).BeginInit();
			this.propertiesUlrtaGrid.SuspendLayout();
			this.SuspendLayout();
			// 
			// abbreviationsLabel
			// 
			this.abbreviationsLabel.AutoSize = true;
			this.abbreviationsLabel.Location = new System.Drawing.Point(18, 10);
			this.abbreviationsLabel.Name = "AbbreviationsLabel";
			this.abbreviationsLabel.Size = new System.Drawing.Size(57, 17);
			this.abbreviationsLabel.TabIndex = 4;
			this.abbreviationsLabel.Text = "Abbreviations:";
			// 
			// hintPicBox
			// 
			this.hintPicBox.Location = new System.Drawing.Point(18, 9);
			this.hintPicBox.Name = "HintPictureBox";
			this.hintPicBox.Size = new System.Drawing.Size(16, 16);
			this.hintPicBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
			this.hintPicBox.Image = UiResources.Hint;
			// 
			// superTooltipInfo
			// 
			this.superTooltipInfo = new DevComponents.DotNetBar.SuperTooltipInfo();
			this.superTooltipInfo.FooterVisible = false;
			this.superTooltipInfo.HeaderText = " ";
			this.superTooltipInfo.HeaderVisible = true;
			this.superTooltipInfo.BodyText = "<p>Expand abbreviations into full name, for example, <b>args</b> -> <b>arguments</b>. Use an empty value to ignore the abbreviation.</p>";
			// 
			// superTooltip
			// 
			this.superTooltip.SetSuperTooltip(this.hintPicBox, this.superTooltipInfo);
			this.superTooltip.PositionBelowControl = false;
			this.superTooltip.DefaultFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.superTooltip.LicenseKey = "YOUR-DOTNETBAR-LICENSE-KEY";
			// 
			// propertiesUlrtaGrid
			// 
			this.propertiesUlrtaGrid.Cursor = System.Windows.Forms.Cursors.Default;
			this.propertiesUlrtaGrid.Font = new System.Drawing.Font("Tahoma", 8.25F);
			this.propertiesUlrtaGrid.Location = new System.Drawing.Point(18, 31);
			this.propertiesUlrtaGrid.Name = "PropertyUlrtaGrid";
			this.propertiesUlrtaGrid.Size = new System.Drawing.Size(402, 295);
			this.propertiesUlrtaGrid.TabIndex = 5;
			this.propertiesUlrtaGrid.InitializeLayout += new Infragistics.Win.UltraWinGrid.InitializeLayoutEventHandler(this.InitializeLayout);
			this.propertiesUlrtaGrid.KeyDown += new System.Windows.Forms.KeyEventHandler(this.KeyDown);
			// 
			// AbbreviationsPage
			// 
			this.Controls.Add(this.abbreviationsLabel);
			this.Controls.Add(this.hintPicBox);
			this.Controls.Add(this.propertiesUlrtaGrid);
			this.Dock = System.Windows.Forms.DockStyle.Fill;
			this.Font = new System.Drawing.Font("Tahoma", 8.25F);
			this.Name = "AbbreviationsPanel";
			this.Size = new System.Drawing.Size(424, 280);
			this.Resize += new System.EventHandler(this.ControlResize);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			((System.ComponentModel.ISupportInitialize)(this.propertiesUlrtaGrid)).EndInit();
			this.propertiesUlrtaGrid.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Stores the edited abbreviations in the rule configuration.
		/// </summary>
		public new void Refresh()
		{
            var abbreviations = ruleConfiguration.Abbreviations;
            if (abbreviations != null)
            {
                abbreviations.Clear();
                var abbreviation = GetAbbreviations();
                if (abbreviation != null)
                {
                    foreach (var key in abbreviation.Keys)
                    {
                        abbreviations.Include(key.ToString(), abbreviation[key.ToString()]);                        
                    }
                }
            }
		}

		#endregion

		#region Event handlers

		private void ProppertyPropertyChanged(RuleConfiguration obj)
		{
			ruleConfiguration = obj;
			LoadConfiguration(obj);
		}

		/// <summary>
        /// Processes the key down.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="System.Windows.Forms.KeyEventArgs"/> instance containing the event data.</param>
		private void KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			switch (e.KeyCode)
			{
				case System.Windows.Forms.Keys.Up:
					propertiesUlrtaGrid.PerformAction(Infragistics.Win.UltraWinGrid.UltraGridAction.ExitEditMode, false, false);
					propertiesUlrtaGrid.PerformAction(Infragistics.Win.UltraWinGrid.UltraGridAction.AboveCell, false, false);
					e.Handled = true;
					propertiesUlrtaGrid.PerformAction(Infragistics.Win.UltraWinGrid.UltraGridAction.EnterEditMode, false, false);
					break;
				case System.Windows.Forms.Keys.Down:
					propertiesUlrtaGrid.PerformAction(Infragistics.Win.UltraWinGrid.UltraGridAction.ExitEditMode, false, false);
					propertiesUlrtaGrid.PerformAction(Infragistics.Win.UltraWinGrid.UltraGridAction.BelowCell, false, false);
					e.Handled = true;
					propertiesUlrtaGrid.PerformAction(Infragistics.Win.UltraWinGrid.UltraGridAction.EnterEditMode, false, false);
					break;
				case System.Windows.Forms.Keys.Right:
					propertiesUlrtaGrid.PerformAction(Infragistics.Win.UltraWinGrid.UltraGridAction.ExitEditMode, false, false);
					propertiesUlrtaGrid.PerformAction(Infragistics.Win.UltraWinGrid.UltraGridAction.NextCellByTab, false, false);
					e.Handled = true;
					propertiesUlrtaGrid.PerformAction(Infragistics.Win.UltraWinGrid.UltraGridAction.EnterEditMode, false, false);
					break;
				case System.Windows.Forms.Keys.Left:
					propertiesUlrtaGrid.PerformAction(Infragistics.Win.UltraWinGrid.UltraGridAction.ExitEditMode, false, false);
					propertiesUlrtaGrid.PerformAction(Infragistics.Win.UltraWinGrid.UltraGridAction.PrevCellByTab, false, false);
					e.Handled = true;
					propertiesUlrtaGrid.PerformAction(Infragistics.Win.UltraWinGrid.UltraGridAction.EnterEditMode, false, false);
					break;
			}
		}

		/// <summary>
		/// Resizes the controls when the control is resized.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
		private void ControlResize(object sender, System.EventArgs e)
		{
			propertiesUlrtaGrid.Size = new System.Drawing.Size(this.Width - propertiesUlrtaGrid.Left, this.Height - propertiesUlrtaGrid.Top - TalreLio.Core.Utils.ControlScale.DPI(10));
			this.hintPicBox.Left = propertiesUlrtaGrid.Left + propertiesUlrtaGrid.Width - hintPicBox.Width;
			this.hintPicBox.Top = this.abbreviationsLabel.Top;
			this.superTooltipInfo.CustomSize = new System.Drawing.Size(TalreLio.Core.Utils.ControlScale.DPI(190), TalreLio.Core.Utils.ControlScale.DPI(95));
		}

		private void InitializeLayout(object sender, Infragistics.Win.UltraWinGrid.InitializeLayoutEventArgs e)
		{
			Infragistics.Win.UltraWinGrid.UltraGridLayout layout = e.Layout;

			Infragistics.Win.UltraWinGrid.UltraGridBand band = layout.Bands[0];
			layout.TabNavigation = Infragistics.Win.UltraWinGrid.TabNavigation.NextControl;
			layout.Scrollbars = Infragistics.Win.UltraWinGrid.Scrollbars.Both;
			layout.MaxColScrollRegions = 1;
			layout.MaxRowScrollRegions = 1;

			Infragistics.Win.UltraWinGrid.UltraGridColumn ugcName = band.Columns["Name"];
			ugcName.AutoSizeMode = Infragistics.Win.UltraWinGrid.ColumnAutoSizeMode.AllRowsInBand;
			ugcName.Format = "g";
			ugcName.CellAppearance.TextHAlign = Infragistics.Win.HAlign.Left;
			ugcName.CellAppearance.TextVAlign = Infragistics.Win.VAlign.Middle;
			ugcName.Header.Caption = " Name";
			ugcName.Header.Appearance.TextHAlign = Infragistics.Win.HAlign.Center;
			ugcName.Header.Appearance.TextHAlign = Infragistics.Win.HAlign.Left;
			ugcName.Header.Fixed = true;
			ugcName.Width = propertiesUlrtaGrid.Width / 2;
			ugcName.MinWidth = 60;

			Infragistics.Win.UltraWinGrid.UltraGridColumn ugcValue = band.Columns["Value"];
			ugcValue.AutoSizeMode = Infragistics.Win.UltraWinGrid.ColumnAutoSizeMode.AllRowsInBand;
			ugcValue.CellAppearance.TextHAlign = Infragistics.Win.HAlign.Left;
			ugcValue.CellAppearance.TextVAlign = Infragistics.Win.VAlign.Middle;
			ugcValue.Header.Caption = " Value";
			ugcValue.Header.Appearance.TextHAlign = Infragistics.Win.HAlign.Center;
			ugcValue.Header.Appearance.TextHAlign = Infragistics.Win.HAlign.Left;
			ugcValue.Header.Fixed = true;
			ugcValue.Width = propertiesUlrtaGrid.Width / 2;
			ugcValue.MinWidth = 60;

			band.Columns["Name"].Header.VisiblePosition = 1;
			band.Columns["Value"].Header.VisiblePosition = 2;

			band.ColHeadersVisible = true;

			layout.AutoFitStyle = Infragistics.Win.UltraWinGrid.AutoFitStyle.ResizeAllColumns;
			layout.ViewStyle = Infragistics.Win.UltraWinGrid.ViewStyle.SingleBand;
			layout.ViewStyleBand = Infragistics.Win.UltraWinGrid.ViewStyleBand.Horizontal;
			layout.Override.AllowAddNew = Infragistics.Win.UltraWinGrid.AllowAddNew.TemplateOnBottom;
			layout.Override.AllowDelete = Infragistics.Win.DefaultableBoolean.True;
			layout.Override.AllowUpdate = Infragistics.Win.DefaultableBoolean.True;
			layout.Override.HeaderClickAction = Infragistics.Win.UltraWinGrid.HeaderClickAction.SortSingle;
			band.Override.RowSelectorAppearance.BorderColor = System.Drawing.Color.Transparent;
			band.Override.HeaderAppearance.BorderColor = System.Drawing.SystemColors.ControlLight;
			band.Override.RowAlternateAppearance.BackColor = System.Drawing.Color.WhiteSmoke;
			layout.Override.ActiveRowCellAppearance.BackColor = System.Drawing.Color.FromArgb(255, 255, 192);
			layout.ScrollStyle = Infragistics.Win.UltraWinGrid.ScrollStyle.Immediate;
			band.Override.SelectTypeRow = Infragistics.Win.UltraWinGrid.SelectType.Single;
			band.Override.SelectTypeCell = Infragistics.Win.UltraWinGrid.SelectType.None;
			layout.Override.BorderStyleCell = Infragistics.Win.UIElementBorderStyle.Solid;
			layout.Override.BorderStyleRow = Infragistics.Win.UIElementBorderStyle.Solid;
			layout.Override.RowSelectors = Infragistics.Win.DefaultableBoolean.True;
			layout.Override.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.EditAndSelectText;
			layout.Override.AllowColMoving = Infragistics.Win.UltraWinGrid.AllowColMoving.WithinGroup;
			layout.Override.AllowColSizing = Infragistics.Win.UltraWinGrid.AllowColSizing.Synchronized;
			layout.RowConnectorStyle = Infragistics.Win.UltraWinGrid.RowConnectorStyle.Dotted;
			layout.RowConnectorColor = System.Drawing.SystemColors.ControlDark;
			propertiesUlrtaGrid.UseOsThemes = Infragistics.Win.DefaultableBoolean.True;

			Infragistics.Win.Appearance layoutAppearance = new Infragistics.Win.Appearance();
			layoutAppearance.BackColor = System.Drawing.SystemColors.Window;
			layoutAppearance.BorderColor = System.Drawing.SystemColors.ControlDark;
			layout.Appearance = layoutAppearance;
			layout.Override.AllowGroupBy = Infragistics.Win.DefaultableBoolean.False;

			for (int count = band.Columns.Count, i = 0; i < count; i++)
			{
				band.Columns[i].Header.Appearance.BackColorAlpha = Infragistics.Win.Alpha.Transparent;
			}

			band.Override.RowSizing = Infragistics.Win.UltraWinGrid.RowSizing.Fixed;
			band.ColHeaderLines = 1;
			band.Override.RowSelectorWidth = TalreLio.Core.Utils.ControlScale.DPI(18);
			band.Override.MinRowHeight = TalreLio.Core.Utils.ControlScale.DPI(12);
			band.Override.DefaultRowHeight = TalreLio.Core.Utils.ControlScale.DPI(18);

			Infragistics.Win.UltraWinGrid.RowSelectorImageInfo rowSelectorImageInfo = layout.RowSelectorImages;
			rowSelectorImageInfo.ActiveRowImage = TalreLio.Core.Utils.ControlScale.ResizeRowSelectorImage(rowSelectorImageInfo.ActiveRowImage);
			rowSelectorImageInfo.AddNewRowImage = TalreLio.Core.Utils.ControlScale.ResizeRowSelectorImage(rowSelectorImageInfo.AddNewRowImage);
			rowSelectorImageInfo.DataChangedImage = TalreLio.Core.Utils.ControlScale.ResizeRowSelectorImage(rowSelectorImageInfo.DataChangedImage);
			rowSelectorImageInfo.ActiveAndAddNewRowImage = TalreLio.Core.Utils.ControlScale.ResizeRowSelectorImage(rowSelectorImageInfo.ActiveAndAddNewRowImage);
			rowSelectorImageInfo.ActiveAndDataChangedImage = TalreLio.Core.Utils.ControlScale.ResizeRowSelectorImage(rowSelectorImageInfo.ActiveAndDataChangedImage);

			layout.TabNavigation = Infragistics.Win.UltraWinGrid.TabNavigation.NextCell;
		}

		#endregion
	}
}
