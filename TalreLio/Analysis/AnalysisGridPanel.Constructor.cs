/*
 * Builds the analysis grid panel and its overlay controls: a loading message, a severity threshold
 * combo, a show-description check box, an analysis-required link label and three batch buttons,
 * all added as children of the grid itself. It also creates three timers and an UltraDataSource
 * whose row and cell events go to this class's handlers. It reads PageCacheLoader, ThemeService
 * and IPropertyService from ServiceManager. Those services decide the loading label's visibility,
 * the analysis label's colour, the check box state and whether the batch buttons and the
 * CanCorrect column are shown.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Infragistics.Win.UltraWinGrid;
using TalreLio.Core.Services;
using TalreLio.CodeObjectModel.Reflection;

namespace Analysis
{
    internal sealed partial class AnalysisGridPanel : RuleGridBase
    {
        /// <summary>
        /// All setup happens in the constructor, so every handler named here is attached once for
        /// the panel's lifetime.
        /// </summary>
        public AnalysisGridPanel()
        {
            // The timers are created before the grid's BeginInit so that the interval and Tick
            // assignments further down act on live objects.
            animationTimer = new System.Windows.Forms.Timer();
            refreshTimer = new System.Windows.Forms.Timer();
            debounceTimer = new System.Windows.Forms.Timer();

            ((ISupportInitialize)this).BeginInit();

            messageLabel = new TalreLio.WinForms.Controls.HyperLabel();
            // Grid events are routed to handlers here, such as key presses to OnCopyKeyDown and
            // row activation to OnStateChangedAsync; these fire only after construction ends.
            this.AfterCellUpdate += new CellEventHandler(ApplyCellCorrection);
            this.AfterSortChange += new BandEventHandler(OnBandEvent);
            this.KeyDown += new KeyEventHandler(OnCopyKeyDown);
            this.BeforeCellActivate += new CancelableCellEventHandler(OnCellBeforeUpdate);
            this.AfterRowActivate += new EventHandler(OnStateChangedAsync);
            // The intervals are in milliseconds: 750 for animationTimer, 100 for refreshTimer and
            // 250 for debounceTimer. Enabling each timer is left to the handlers.
            this.animationTimer.Interval = 750;
            this.refreshTimer.Interval = 100;
            this.debounceTimer.Interval = 250;
            this.animationTimer.Tick += new EventHandler(OnShowTimerTick);
            this.refreshTimer.Tick += new EventHandler(OnSuppressTimerTick);
            this.debounceTimer.Tick += new EventHandler(OnDebounceTimerTick);
            // This shared appearance puts an image from severityImages to the left of the text,
            // centred vertically, and is assigned to applyAllButton.
            Infragistics.Win.Appearance appearance6 = new Infragistics.Win.Appearance();
            appearance6.Image = severityImages.Images[9];
            appearance6.TextHAlignAsString = "Left";
            appearance6.TextVAlignAsString = "Middle";

            messageLabel.BackColor = Color.Transparent;
            messageLabel.BorderStyle = System.Windows.Forms.BorderStyle.None;
            // This starting location is only provisional; the y coordinate is later moved from 15
            // to 80 while x stays at 15.
            messageLabel.Location = new System.Drawing.Point(15, 15);
            messageLabel.Name = "_showLoadingProgressHyperLabel";
            messageLabel.Size = new System.Drawing.Size(350, 25);
            messageLabel.TabIndex = 1;
            messageLabel.UseGdiPlus = false;
            messageLabel.Html = "<html><body><font color='black' face='tahoma' size='3'><b>Loading violations...</b></font></body></html>";
            PageCacheLoader loader = (PageCacheLoader)ServiceManager.Services.GetService(typeof(PageCacheLoader));
            // The loading message starts visible only while PageCacheLoader reports IsLoading;
            // otherwise it starts hidden.
            messageLabel.Visible = loader.IsLoading;
            applyAllButton = new Infragistics.Win.Misc.UltraButton();
            this.applyAllButton.Appearance = appearance6;
            this.applyAllButton.BackColor = Color.Transparent;
            this.applyAllButton.ShowFocusRect = false;
            this.applyAllButton.BackColorInternal = Color.Transparent;
            // The three buttons sit in one row at y 7: applyAllButton spans x 210 to 342,
            // addButton 350 to 437 and clearAllButton 440 to 527, so they never overlap.
            this.applyAllButton.Location = new System.Drawing.Point(210, 7);
            this.applyAllButton.Name = "_correctCheckedButton";
            this.applyAllButton.Font = this.Font;
            this.applyAllButton.Size = new System.Drawing.Size(132, 26);
            this.applyAllButton.TabIndex = 1;
            this.applyAllButton.Text = "Co&rrect Checked";
            this.applyAllButton.Click += new EventHandler(OnCorrectClick);
            base.Controls.Add(this.applyAllButton);
            // This appearance is built here but only assigned to addButton further down.
            Infragistics.Win.Appearance appearance7 = new Infragistics.Win.Appearance();
            appearance7.Image = severityImages.Images[6];
            appearance7.TextHAlignAsString = "Left";
            appearance7.TextVAlignAsString = "Middle";

            batchCorrectionCheckBox = new System.Windows.Forms.CheckBox();
            this.batchCorrectionCheckBox.Location = new System.Drawing.Point(150, 18);
            this.batchCorrectionCheckBox.BackColor = Color.Transparent;
            this.batchCorrectionCheckBox.Name = "_showDescriptionCheckBox";
            this.batchCorrectionCheckBox.Font = this.Font;
            this.batchCorrectionCheckBox.Size = new System.Drawing.Size(140, 20);
            this.batchCorrectionCheckBox.TabIndex = 2;
            this.captionLabel = new System.Windows.Forms.Label();
            this.captionLabel.AutoSize = true;
            this.captionLabel.BackColor = Color.Transparent;
            // The caption and the combo editor share y 96, with the editor starting at x 120
            // beside the caption.
            this.captionLabel.Location = new System.Drawing.Point(8, 96);
            this.captionLabel.Name = "_severityThresholdLabel";
            this.captionLabel.Size = new System.Drawing.Size(64, 21);
            this.captionLabel.TabIndex = 3;
            this.captionLabel.Text = "&Severity Threshold:";
            this.categoryEditor = new Infragistics.Win.UltraWinEditors.UltraComboEditor();
            this.categoryEditor.DropDownStyle = Infragistics.Win.DropDownStyle.DropDown;
            this.categoryEditor.AutoSize = true;
            this.categoryEditor.Location = new System.Drawing.Point(120, 96);
            this.categoryEditor.Name = "_severityThresholdComboBox";
            this.categoryEditor.Size = new System.Drawing.Size(135, 21);
            this.categoryEditor.TabIndex = 2;
            // Unlike the buttons and check box, which copy this.Font, the combo editor gets a
            // fixed 8.25-point font.
            this.categoryEditor.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            // Both handlers are attached before PopulateSeverityCombo runs, so any selection or
            // text change made while filling the combo reaches them during construction.
            this.categoryEditor.SelectionChanged += new EventHandler(HandleSeverityChanged);
            this.categoryEditor.TextChanged += new EventHandler(HandleLayoutChanged);
            this.categoryEditor.DisplayStyle = Infragistics.Win.EmbeddableElementDisplayStyle.Default;
            this.PopulateSeverityCombo();
            analysisLabel = new TalreLio.WinForms.Controls.HyperLabel();
            this.analysisLabel.BackColor = Color.Transparent;
            this.analysisLabel.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.analysisLabel.Location = new System.Drawing.Point(400, 1);
            this.analysisLabel.Name = "_analysisRequiredLabel";
            this.analysisLabel.Size = new System.Drawing.Size(222, 22);
            this.analysisLabel.TabIndex = 3;
            this.analysisLabel.UseGdiPlus = false;
            ThemeService theme = (ThemeService)ServiceManager.Services.GetService(typeof(ThemeService));
            // The label's colour comes from the theme's "CriticalError" colour, falling back to
            // SystemColors.ControlLight when there is no theme service. ColorTranslator.ToHtml
            // turns it into an HTML colour string, which is placed into AnalysisRequiredHtmlFormat
            // using the current culture.
            this.analysisLabel.Html = string.Format(System.Globalization.CultureInfo.CurrentCulture, AnalysisRequiredHtmlFormat, ColorTranslator.ToHtml(theme != null ? theme.GetThemedColor("CriticalError", SystemColors.ControlLight) : SystemColors.ControlLight));
            this.analysisLabel.HyperlinkClick += new TalreLio.WinForms.Controls.HyperLabel.HyperlinkClickEventHandler(OnDescriptionLinkClicked);
            // The analysis-required label starts hidden; nothing in the constructor shows it.
            this.analysisLabel.Visible = false;
            IPropertyService properties = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
            if (properties != null)
            {
                // The stored "ShowDescriptionLayout" value, true by default, sets the check box.
                // Without a property service the check box keeps the CheckBox default of
                // unchecked.
                this.batchCorrectionCheckBox.Checked = properties.GetProperty("ShowDescriptionLayout", true);
            }
            this.batchCorrectionCheckBox.Text = "&Show Description";
            // CheckedChanged is wired only after the initial Checked value is set, so loading the
            // stored setting does not trigger OnShowDescriptionCheckedChanged.
            this.batchCorrectionCheckBox.CheckedChanged += new EventHandler(OnShowDescriptionCheckedChanged);
            base.Controls.Add(this.batchCorrectionCheckBox);
            base.Controls.Add(this.analysisLabel);
            base.Controls.Add(this.captionLabel);
            base.Controls.Add(this.categoryEditor);
            addButton = new Infragistics.Win.Misc.UltraButton();
            this.addButton.Appearance = appearance7;
            this.addButton.BackColor = Color.Transparent;
            this.addButton.ShowFocusRect = false;
            this.addButton.BackColorInternal = Color.Transparent;
            this.addButton.Location = new System.Drawing.Point(350, 7);
            this.addButton.Name = "_checkAllButton";
            this.addButton.Font = this.Font;
            this.addButton.Size = new System.Drawing.Size(87, 26);
            this.addButton.TabIndex = 2;
            this.addButton.Text = "C&heck All";
            this.addButton.Click += new EventHandler(OnBatchCorrectClick);
            base.Controls.Add(this.addButton);
            Infragistics.Win.Appearance appearance8 = new Infragistics.Win.Appearance();
            appearance8.Image = severityImages.Images[7];
            appearance8.TextHAlignAsString = "Left";
            appearance8.TextVAlignAsString = "Middle";

            clearAllButton = new Infragistics.Win.Misc.UltraButton();
            this.clearAllButton.Appearance = appearance8;
            this.clearAllButton.BackColor = Color.Transparent;
            this.clearAllButton.ShowFocusRect = false;
            this.clearAllButton.BackColorInternal = Color.Transparent;
            this.clearAllButton.Location = new System.Drawing.Point(440, 7);
            this.clearAllButton.Name = "_clearAllButton";
            this.clearAllButton.Font = this.Font;
            this.clearAllButton.Size = new System.Drawing.Size(87, 26);
            this.clearAllButton.TabIndex = 3;
            this.clearAllButton.Text = "C&lear All";
            this.clearAllButton.Click += new EventHandler(OnApplyAllClick);
            base.Controls.Add(this.clearAllButton);
            // The data source's handlers are attached between its BeginInit and EndInit, so they
            // are in place once initialisation finishes.
            analysisData = new Infragistics.Win.UltraWinDataSource.UltraDataSource();
            ((ISupportInitialize)analysisData).BeginInit();
            analysisData.InitializeDataRow += new Infragistics.Win.UltraWinDataSource.InitializeDataRowEventHandler(OnInitializeDataRow);
            analysisData.CellDataRequested += new Infragistics.Win.UltraWinDataSource.CellDataRequestedEventHandler(OnCellDataRequested);
            analysisData.CellDataUpdating += new Infragistics.Win.UltraWinDataSource.CellDataUpdatingEventHandler(OnCellDataUpdating);
            analysisData.RowAdding += new Infragistics.Win.UltraWinDataSource.RowAddingEventHandler(OnRowAdding);
            analysisData.RowBeginEdit += new Infragistics.Win.UltraWinDataSource.RowBeginEditEventHandler(OnRowBeginEdit);
            analysisData.RowCancelEdit += new Infragistics.Win.UltraWinDataSource.RowCancelEditEventHandler(OnRowCancelEdit);
            analysisData.RowDeleting += new Infragistics.Win.UltraWinDataSource.RowDeletingEventHandler(OnRowDeleting);
            analysisData.RowEndEdit += new Infragistics.Win.UltraWinDataSource.RowEndEditEventHandler(OnRowEndEdit);
            ((ISupportInitialize)analysisData).EndInit();
            // The loading label moves to y 80, below the button row at y 7, before it is added to
            // the grid's controls.
            this.messageLabel.Location = new System.Drawing.Point(messageLabel.Left, 80);
            base.Controls.Add(this.messageLabel);
            // Showing the caption gives the overlay controls a caption area to sit in above the
            // rows.
            this.DisplayLayout.CaptionVisible = Infragistics.Win.DefaultableBoolean.True;
            ((ISupportInitialize)this).EndInit();
            if (theme != null)
            {
                // RefreshAllRows is subscribed only when a theme service exists, so without one a
                // theme change triggers no redraw.
                theme.ThemeChanged += new EventHandler(RefreshAllRows);
            }
            // These locals point to the same two button fields. Setting Visible through them
            // changes applyAllButton and clearAllButton.
            Infragistics.Win.Misc.UltraButton correctCheckedButton = this.applyAllButton;
            Infragistics.Win.Misc.UltraButton correctAllButton = this.clearAllButton;
            bool AllowBatchCorrectionAction;
            // One property, AllowBatchCorrectionAction, drives all three buttons. The chained
            // assignments give addButton, clearAllButton and applyAllButton the same Visible
            // value; without a property service they are hidden.
            this.addButton.Visible = AllowBatchCorrectionAction = properties != null && properties.GetProperty("AllowBatchCorrectionAction", false);
            bool correctButtonsVisible;
            correctAllButton.Visible = correctButtonsVisible = AllowBatchCorrectionAction;
            correctCheckedButton.Visible = correctButtonsVisible;
            // The Exists check lets construction go on when band 0 has no CanCorrect column. When
            // it does exist, the column is hidden exactly when the batch buttons are, which by
            // default means hidden.
            if (this.DisplayLayout.Bands[0].Columns.Exists("CanCorrect"))
            {
                this.DisplayLayout.Bands[0].Columns["CanCorrect"].Hidden = !this.applyAllButton.Visible;
            }
        }
    }
}
