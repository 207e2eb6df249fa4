/*
 * Builds a grid panel, derived from ExportableGrid, that puts its own controls over the grid:
 * three timers, a loading link, three batch buttons, a description check box, a threshold label
 * and combo, and a hidden "analysis required" link. Their events go to handlers defined elsewhere
 * in the partial class. The UltraDataSource's row and cell events are hooked here too, so row
 * setup, cell reads and writes, and row adds, edits and deletes reach those handlers. Services
 * come from ServiceManager: ExcludeLoader decides whether the loading link shows, IThemeService2
 * colors the warning link and reports theme changes, and IPropertyService supplies stored
 * settings. The theme is applied to the layout only after the grid's EndInit.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Infragistics.Win;
using Infragistics.Win.Misc;
using Infragistics.Win.UltraWinDataSource;
using Infragistics.Win.UltraWinEditors;
using Infragistics.Win.UltraWinGrid;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using TalreLio.WinForms.Controls;

namespace Singletons
{
internal sealed partial class AnalysisRequiredPanel : ExportableGrid
{
public AnalysisRequiredPanel()
{
    // The timers are created just before the grid's BeginInit. That BeginInit is matched by the
    // EndInit near the end, so the property and event setup between them runs as one
    // initialization batch.
    blinkTimer = new Timer();
    pulseTimer = new Timer();
    refreshTimer = new Timer();
    ((ISupportInitialize)this).BeginInit();
    messageLink = new HyperLabel();

    // These grid-level handlers are attached before any child control exists, so they are in place
    // when the data source and columns are set up further down.
    this.AfterCellUpdate += new CellEventHandler(OnResultsGridAfterCellUpdate);
    this.AfterSortChange += new BandEventHandler(OnResultsGridAfterSortChange);
    this.KeyDown += new KeyEventHandler(OnResultsGridKeyDown);
    this.BeforeCellActivate += new CancelableCellEventHandler(OnResultsGridBeforeCellActivate);
    this.AfterRowActivate += new EventHandler(OnResultsGridAfterRowActivate);

    // Intervals are in milliseconds: 750, 100 and 250. None of the timers is enabled here, so
    // nothing ticks until other code starts them.
    blinkTimer.Interval = 750;
    pulseTimer.Interval = 100;
    refreshTimer.Interval = 250;

    blinkTimer.Tick += new EventHandler(OnAnalysisTimerTick);
    pulseTimer.Tick += new EventHandler(OnUpdateDataSourceTimerTick);
    refreshTimer.Tick += new EventHandler(OnCheckProgressTimerTick);

    // colorScheme must already be usable when the constructor body runs, because it is read here.
    // Indexes 9, 6 and 7 pick the foreground for the Correct Checked, Check All and Clear All
    // buttons.
    Infragistics.Win.Appearance appearance = new Infragistics.Win.Appearance();
    appearance.ForeColor = colorScheme.Colors[9];
    appearance.TextHAlign = Infragistics.Win.HAlign.Left;
    appearance.TextVAlign = Infragistics.Win.VAlign.Middle;

    messageLink.BackColor = Color.Transparent;
    messageLink.BorderStyle = BorderStyle.None;
    // This y of 15 is temporary; the link is moved to y 80 with the same x just before it is added
    // to Controls.
    messageLink.Location = new Point(15, 15);
    messageLink.Name = "_showLoadingProgressHyperLabel";
    messageLink.Size = new System.Drawing.Size(350,25);
    messageLink.TabIndex = 1;
    messageLink.UseGdiPlus = false;
    messageLink.Html = "<html><body><font color='black' face='tahoma' size='3'><b>Loading violations...</b></font></body></html>";

    // The service result is used without a null check. ExcludeLoader has to be registered before
    // this panel is built, or the next line throws. The link starts visible only while a load is
    // in progress.
    ExcludeLoader loader = (ExcludeLoader)ServiceManager.Services.GetService(typeof(ExcludeLoader));
    messageLink.Visible = loader.IsLoading();

    // The button is added to Controls at once, but whether it shows is decided by the
    // AllowBatchCorrectionAction setting at the end of the constructor.
    dismissButton = new UltraButton();
    dismissButton.Appearance = appearance;
    dismissButton.BackColor = Color.Transparent;
    dismissButton.CausesValidation = false;
    dismissButton.ForeColor = Color.Transparent;
    dismissButton.Location = new Point(210, 7);
    dismissButton.Name = "_correctCheckedButton";
    dismissButton.Font = this.Font;
    dismissButton.Size = new System.Drawing.Size(132, 26);
    dismissButton.TabIndex = 1;
    dismissButton.Text = "Co&rrect Checked";
    dismissButton.Click += new EventHandler(OnCorrectCheckedButtonClick);
    this.Controls.Add(dismissButton);

    Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
    appearance1.ForeColor = colorScheme.Colors[6];
    appearance1.TextHAlign = Infragistics.Win.HAlign.Left;
    appearance1.TextVAlign = Infragistics.Win.VAlign.Middle;

    doNotShowAgainCheck = new UltraCheckEditor();
    doNotShowAgainCheck.Appearance.BackColor = Color.Transparent;
    doNotShowAgainCheck.Appearance.BackColorAlpha = Alpha.Transparent;
    doNotShowAgainCheck.Location = new Point(150, 18);
    doNotShowAgainCheck.BackColor = Color.Transparent;
    doNotShowAgainCheck.Name = "_showDescriptionCheckBox";
    doNotShowAgainCheck.Font = this.Font;
    doNotShowAgainCheck.Size = new System.Drawing.Size(140, 20);
    doNotShowAgainCheck.TabIndex = 2;

    messageLabel = new UltraLabel();
    messageLabel.AutoSize = true;
    messageLabel.BackColor = Color.Transparent;
    messageLabel.Location = new Point(8, 96);
    messageLabel.Name = "_severityThresholdLabel";
    messageLabel.Size = new System.Drawing.Size(64, 21);
    messageLabel.TabIndex = 3;
    messageLabel.Text = "&Severity Threshold:";

    // No items are added to the combo here. Both TextChanged and SelectionChanged are wired, so
    // typed text and picked items each reach their own handler.
    analysisTypeCombo = new UltraComboEditor();
    analysisTypeCombo.DropDownStyle = Infragistics.Win.DropDownStyle.DropDown;
    analysisTypeCombo.IntegralHeight = true;
    analysisTypeCombo.Location = new Point(120, 96);
    analysisTypeCombo.Name = "_severityThresholdComboBox";
    analysisTypeCombo.Size = new System.Drawing.Size(135, 21);
    analysisTypeCombo.TabIndex = 2;
    analysisTypeCombo.Font = new Font("Microsoft Sans Serif", 8.25f);
    analysisTypeCombo.TextChanged += new EventHandler(this.OnSeverityThresholdComboBoxTextChanged);
    analysisTypeCombo.SelectionChanged += new EventHandler(this.OnSeverityThresholdComboBoxSelectionChanged);
    analysisTypeCombo.DisplayStyle = EmbeddableElementDisplayStyle.VisualStudio2005;

    InitializeColumns();

    runAnalysisLink = new HyperLabel();
    runAnalysisLink.BackColor = Color.Transparent;
    runAnalysisLink.BorderStyle = BorderStyle.None;
    runAnalysisLink.Location = new Point(400, 1);
    runAnalysisLink.Name = "_analysisRequiredLabel";
    runAnalysisLink.Size = new System.Drawing.Size(222, 22);
    runAnalysisLink.TabIndex = 3;
    runAnalysisLink.UseGdiPlus = false;

    IThemeService2 themeService = (IThemeService2)ServiceManager.Services.GetService(typeof(IThemeService2));

    // AnalysisRequiredHtml is formatted with one argument, the HTML form of the color, using
    // invariant culture. With no theme service the color falls back to red, and
    // ColorTranslator.ToHtml(Color.Red) gives "Red".
    runAnalysisLink.Html = String.Format(System.Globalization.CultureInfo.InvariantCulture, AnalysisRequiredHtml, ColorTranslator.ToHtml(themeService != null ? themeService.GetThemedColor("CriticalError", Color.Red) : Color.Red));

    runAnalysisLink.HyperlinkClick += new HyperLabel.HyperlinkClickEventHandler(this.OnAnalysisRequiredHyperLabelHyperlinkClickEvent);
    // The link stays hidden until other code shows it.
    runAnalysisLink.Hide();

    IPropertyService propertyService = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
    if (propertyService != null)
    {
        // The stored value defaults to true and is cast straight to bool, so a stored value of any
        // other type throws InvalidCastException.
        doNotShowAgainCheck.Checked = (bool)propertyService.GetProperty("ShowDescriptionLayout", true);
    }

    doNotShowAgainCheck.Text = "Show Description";
    // The handler is attached only after Checked has been loaded from the property service.
    // Loading the stored value therefore does not fire OnShowDescriptionCheckBoxCheckedChanged.
    doNotShowAgainCheck.CheckedChanged += new EventHandler(this.OnShowDescriptionCheckBoxCheckedChanged);

    this.Controls.Add(doNotShowAgainCheck);
    this.Controls.Add(runAnalysisLink);
    this.Controls.Add(messageLabel);
    this.Controls.Add(analysisTypeCombo);

    runButton = new UltraButton();
    runButton.Appearance = appearance1;
    runButton.BackColor = Color.Transparent;
    runButton.CausesValidation = false;
    runButton.ForeColor = Color.Transparent;
    runButton.Location = new Point(350, 7);
    runButton.Name = "_checkAllButton";
    runButton.Font = this.Font;
    runButton.Size = new System.Drawing.Size(87, 26);
    runButton.TabIndex = 2;
    runButton.Text = "C&heck All";
    runButton.Click += new EventHandler(this.OnCheckAllButtonClick);
    this.Controls.Add(runButton);

    Infragistics.Win.Appearance appearance2 = new Infragistics.Win.Appearance();
    appearance2.ForeColor = colorScheme.Colors[7];
    appearance2.TextHAlign = Infragistics.Win.HAlign.Left;
    appearance2.TextVAlign = Infragistics.Win.VAlign.Middle;

    cancelButton = new UltraButton();
    cancelButton.Appearance = appearance2;
    cancelButton.BackColor = Color.Transparent;
    cancelButton.CausesValidation = false;
    cancelButton.ForeColor = Color.Transparent;
    cancelButton.Location = new Point(440, 7);
    cancelButton.Name = "_clearAllButton";
    cancelButton.Font = this.Font;
    cancelButton.Size = new System.Drawing.Size(87, 26);
    cancelButton.TabIndex = 3;
    cancelButton.Text = "C&lear All";
    cancelButton.Click += new EventHandler(OnClearAllButtonClick);
    this.Controls.Add(cancelButton);

    // The data source gets its own BeginInit/EndInit around the event wiring, separate from the
    // grid's pair.
    dataSource = new UltraDataSource();
    ((ISupportInitialize)dataSource).BeginInit();

    this.dataSource.InitializeDataRow += new InitializeDataRowEventHandler(this.OnDataSource_InitializeDataRow);
    this.dataSource.CellDataRequested += new CellDataRequestedEventHandler(this.OnDataSource_CellDataRequested);
    this.dataSource.CellDataUpdating += new CellDataUpdatingEventHandler(this.OnDataSource_CellDataUpdating);
    this.dataSource.RowAdding += new RowAddingEventHandler(this.OnDataSource_RowAdding);
    this.dataSource.RowBeginEdit += new RowBeginEditEventHandler(this.OnDataSource_RowBeginEdit);
    this.dataSource.RowCancelEdit += new RowCancelEditEventHandler(this.OnDataSource_RowCancelEdit);
    this.dataSource.RowDeleting += new RowDeletingEventHandler(this.OnDataSource_RowDeleting);
    this.dataSource.RowEndEdit += new RowEndEditEventHandler(this.OnDataSource_RowEndEdit);
    ((ISupportInitialize)this.dataSource).EndInit();

    // The loading link is placed at y 80 and added after the other child controls.
    messageLink.Location = new Point(messageLink.Left, 80);
    this.Controls.Add(messageLink);
    this.DisplayLayout.UseOptimizedDataResetMode = DefaultableBoolean.True;

    ((ISupportInitialize)this).EndInit();

    // The ThemeChanged subscription is made after the grid's EndInit, so a theme change can only
    // reach a fully initialized panel.
    if (themeService != null)
    {
        themeService.ThemeChanged += new EventHandler(this.OnThemeChanged);
    }

    // The layout is themed even when no theme service exists; ApplyThemeToLayout receives no
    // service and is called either way.
    ApplyThemeToLayout(this.DisplayLayout);

    // leftButton is the Correct Checked button and rightButton is Clear All. Together with Check
    // All, all three get the same visibility.
    UltraButton leftButton = dismissButton;
    UltraButton rightButton = cancelButton;
    // If the property service is missing, the batch buttons are hidden. The default of false
    // hides the batch buttons when the property was never set.
    bool state = propertyService != null && (bool) propertyService.GetProperty("AllowBatchCorrectionAction", false);
    runButton.Visible = state;
    rightButton.Visible = state;
    leftButton.Visible = state;

    // The lookup is guarded because the CanCorrect column may not exist. Enabled is never set in
    // this constructor and hiding the buttons only changes Visible, so the column stays shown even
    // when the batch buttons are hidden.
    if (this.DisplayLayout.Bands[0].Columns.Exists("CanCorrect"))
    {
        UltraGridColumn correctableColumn = this.DisplayLayout.Bands[0].Columns["CanCorrect"];
        correctableColumn.Hidden = dismissButton.Enabled == false;
    }
}
}
}
