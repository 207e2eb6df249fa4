/*
 * A popup panel for choosing which files an analysis run covers: files modified within a relative
 * period, files modified since a chosen date, opened files, checked-out files or only specified
 * files. Reload copies saved values from the PageCacheLoader service into the controls. Update (or
 * Enter) writes them back under the same seven keys, sets Result to true and closes the hosting
 * popup tool, while Cancel only closes it with Result false. The two date checkboxes are kept
 * mutually exclusive through a shared re-entrancy flag, and the panel re-colours itself whenever
 * the theme service raises ThemeChanged.
 */
using System;
using System.Windows.Forms;
using Infragistics.Win.Misc;
using Infragistics.Win.UltraWinToolbars;
using TalreLio.Core;
using TalreLio.Core.ExceptionHandling;
using TalreLio.CodeItRight.Gui;
using TalreLio.Core.Services;
using TalreLio.CodeItRight.Services;
using System.Drawing;
using Constants = TalreLio.Core.Constants;

namespace Analysis
{
  internal sealed class BaselineFilteringPanel : UserControl
  {
    /// <summary>
    /// Set while one date checkbox handler unchecks the other box, so the handler fired by that
    /// change returns early instead of reacting to it.
    /// </summary>
    private bool checkBoxCycle;
    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.Panel mainPanel;
    private System.Windows.Forms.CheckBox analyzeAfterRelDateCheckBox;
    private System.Windows.Forms.ComboBox analyzeAfterRelDateComboBox;
    private System.Windows.Forms.CheckBox analyzeAfterCheckBox;
    private ColoredDateTimePicker startDateTimePicker;
    private System.Windows.Forms.CheckBox analyzeOpenedFilesCheckBox;
    private System.Windows.Forms.CheckBox analyzeCheckedOutFilesCheckBox;
    private System.Windows.Forms.CheckBox analyzeOnlySpecifiedFilesCheckBox;
    private System.Windows.Forms.LinkLabel editPatternLinkLabel;
    private UltraButton resetButton;
    private UltraButton updateButton;
    private UltraButton cancelButton;
    private PopupControlContainerTool parentTool;
    /// <summary>
    /// Set to true by Update and to false by Cancel, so whoever opened the popup can tell which
    /// button closed it.
    /// </summary>
    private bool result;

    /// <summary>
    /// Gets or sets the parent tool.
    /// </summary>
    /// <value>The parent tool.</value>
    public PopupControlContainerTool ParentTool
    {
      get { return (this.parentTool); }
      set { this.parentTool = value; }
    }

    /// <summary>
    /// Gets or sets the result.
    /// </summary>
    /// <value>The result.</value>
    public bool Result
    {
      get { return (this.result); }
      set { this.result = value; }
    }

    public BaselineFilteringPanel()
    {
      this.InitializeComponent();

      // The theme service is optional: without it no handler is attached, and ApplyTheme returns
      // before changing any colour.
      ThemeService tos = (ThemeService)
        ServiceManager.Services.GetService(typeof(ThemeService));

      if (tos != null)
        tos.ThemeChanged += new EventHandler(ThemeService_ThemeChanged);

      this.ApplyTheme();
      // Called directly because no CheckedChanged event fires for the initial unchecked state, so
      // the date picker would otherwise start enabled.
      this.analyzeAfterCheckBox_CheckedChanged(this.analyzeAfterCheckBox, 
        EventArgs.Empty);
    }

    /// <summary>
    /// Reloads the stored baseline filtering settings.
    /// </summary>
    public void Reload()
    {
      this.RestoreBaselineProperties();
    }

    private void analyzeAfterCheckBox_CheckedChanged(object sender, EventArgs e)
    {
      // Runs before the guard check so the picker also follows this box when the other handler
      // unchecks it. The designer also wires this handler to the opened-files and
      // checked-out-files boxes, where it only re-syncs the picker.
      this.startDateTimePicker.Enabled = this.analyzeAfterCheckBox.Checked;

      if (this.checkBoxCycle)
        return;

      this.checkBoxCycle = true;

      // Checking this box while the relative-date box is checked unchecks the relative one.
      // Because the flag is already set, the relative box's handler returns at once.
      if (this.analyzeAfterCheckBox.Checked)
      {
        if (this.analyzeAfterRelDateCheckBox.Checked)
          this.analyzeAfterRelDateCheckBox.Checked = false;
      }

      this.checkBoxCycle = false;
    }

    private void BaselineFilteringPanel_Layout(object sender,
      LayoutEventArgs e)
    {
      // mainPanel sits at (1,1), so adding 2 to each dimension leaves a one-pixel border on every
      // side.
      this.Size = new Size(this.mainPanel.Width + 2, this.mainPanel.Height + 2);
    }

    private void Form_KeyDown(object sender, 
      KeyEventArgs e)
    {
      if (e.KeyCode == Keys.Return)
      {
        // Marking the key handled stops further processing, so Enter acts exactly like clicking
        // Update.
        e.Handled = true;
        this.updateButton_Click(this, EventArgs.Empty);
      }
    }

    private void resetButton_Click(object sender, EventArgs e)
    {
      DateTimePicker dtp = this.startDateTimePicker;

      // Reset leaves the relative-date checkbox and its combo box unchanged.
      dtp.Value = DateTime.Now.AddDays(-1);
      this.analyzeAfterCheckBox.Checked = false;
      this.analyzeOpenedFilesCheckBox.Checked = false;
      this.analyzeCheckedOutFilesCheckBox.Checked = false;
      this.analyzeOnlySpecifiedFilesCheckBox.Checked = false;
    }

    private void updateButton_Click(object sender, EventArgs e)
    {
      // Settings are saved before the popup closes, so they are persisted even if closing the
      // popup disposes this control.
      this.SaveBaselineProperties();

      ViolationViewGridService vvgs = (ViolationViewGridService)
        ServiceManager.Services.GetService(typeof(ViolationViewGridService));

      if (vvgs != null)
        vvgs.IsRefreshSuppressed = true;

      this.Result = true;

      if (this.ParentTool != null)
        this.ParentTool.ClosePopup();

      CorrectionHelper.CloseDocumentAndRelease();
    }

    private void cancelButton_Click(object sender, EventArgs e)
    {
      this.Result = false;

      if (this.ParentTool != null)
        this.ParentTool.ClosePopup();
    }

    private void BaselineFilteringPanel_VisibleChanged(
      object sender, EventArgs e)
    {
      if (this.Visible)
      {
        // Runs each time the panel becomes visible. KeyPreview lets the form see keys before the
        // focused control does, so Form_KeyDown can catch Enter.
        Form form = this.FindForm();

        if (form != null)
        {
          form.AcceptButton = this.updateButton;
          form.KeyPreview = true;
          form.KeyDown += new KeyEventHandler(this.Form_KeyDown);
        }
      }
    }

    private void editPatternLinkLabel_LinkClicked(object sender,
      LinkLabelLinkClickedEventArgs e)
    {
      try
      {
        // The dialog is modal and disposed by the using block. Any exception is logged instead of
        // escaping the event handler.
        using (AnalyzeSpecifiedFilesForm aof = new AnalyzeSpecifiedFilesForm())
          aof.ShowDialog();
      }
      catch (Exception ex)
      {
        UnhandledExceptionManager.LogExceptionHandler(ex);
      }
    }

    private void analyzeAfterRelDateCheckBox_CheckedChanged(object sender,
      EventArgs e)
    {
      if (this.checkBoxCycle)
        return;

      this.checkBoxCycle = true;

      // Example: with "files modified since" already checked, checking the relative box unchecks
      // the since box. Its handler still disables the picker, then returns because the flag is
      // set.
      if (this.analyzeAfterCheckBox.Checked)
      {
        if (this.analyzeAfterRelDateCheckBox.Checked)
          this.analyzeAfterCheckBox.Checked = false;
      }

      this.checkBoxCycle = false;
    }

    private void analyzeAfterRelDateComboBox_SelectedIndexChanged(
      object sender, EventArgs e)
    {
    }

    #region PRIVATE METHODS

    private void SaveBaselineProperties()
    {
      PageCacheLoader ps = (PageCacheLoader)
        ServiceManager.Services.GetService(typeof(PageCacheLoader));

      // These key names must stay identical to the ones RestoreBaselineProperties reads, or saved
      // values will not come back.
      ps.SetProperty("ModifiedSinceRel",
        this.analyzeAfterRelDateComboBox.Text);

      ps.SetProperty("EnableAnalyzeFilesAfterRelDate",
        this.analyzeAfterRelDateCheckBox.Checked);

      ps.SetProperty("ModifiedSinceDate",
        this.startDateTimePicker.Value);

      ps.SetProperty("EnableAnalyzeFilesAfter",
        this.analyzeAfterCheckBox.Checked);

      ps.SetProperty("OpenedFiles",
        this.analyzeOpenedFilesCheckBox.Checked);

      ps.SetProperty("CheckedOutFiles",
        this.analyzeCheckedOutFilesCheckBox.Checked);

      ps.SetProperty("SpecifiedFiles",
        this.analyzeOnlySpecifiedFilesCheckBox.Checked);
    }

    private void RestoreBaselineProperties()
    {
      PageCacheLoader ps = (PageCacheLoader)
        ServiceManager.Services.GetService(typeof(PageCacheLoader));

      this.analyzeAfterRelDateComboBox.Text =
        (string) ps.GetProperty("ModifiedSinceRel", string.Empty);

      // A stored text that matches no item, such as the empty default, can leave no selection, so
      // the first item ("Today") is chosen.
      if (this.analyzeAfterRelDateComboBox.SelectedIndex < 0)
        this.analyzeAfterRelDateComboBox.SelectedIndex = 0;

      // The relative box is assigned before the since box. If both stored flags are true,
      // assigning the since box later unchecks the relative box, so the since box wins.
      this.analyzeAfterRelDateCheckBox.Checked =
        ps.GetProperty("EnableAnalyzeFilesAfterRelDate", false);

      // With no stored date, the default is one day before now, the same value Reset uses.
      this.startDateTimePicker.Value =
        (DateTime) ps.GetProperty("ModifiedSinceDate", DateTime.Now.AddDays(-1));

      this.analyzeAfterCheckBox.Checked =
        ps.GetProperty("EnableAnalyzeFilesAfter", false);

      this.analyzeOpenedFilesCheckBox.Checked = 
        ps.GetProperty("OpenedFiles", false);

      this.analyzeCheckedOutFilesCheckBox.Checked =
        ps.GetProperty("CheckedOutFiles", false);

      this.analyzeOnlySpecifiedFilesCheckBox.Checked =
        ps.GetProperty("SpecifiedFiles", false);
    }

    private void ThemeService_ThemeChanged(object sender, EventArgs e)
    {
      this.ApplyTheme();
    }

    private void ApplyTheme()
    {
      ThemeService tos = (ThemeService)
        ServiceManager.Services.GetService(typeof(ThemeService));

      if (tos == null)
        return;

      this.ForeColor = tos.GetPlainTextForeColor();

      // The foreground colour is always applied. Both back colours are set to the themed
      // environment colour only when Constants.Version is one of these four strings.
      if (Constants.Version == "11.0" || 
        Constants.Version == "12.0" || 
        Constants.Version == "14.0" || 
        Constants.Version == "15.0")
        this.mainPanel.BackColor = this.BackColor =
          tos.GetThemedSysColor(ThemedSysColorId.VSCOLOR_ENVIRONMENT);
    }

    #endregion
    
    #region COLORED DATE TIME PICKER CLASS

    private sealed class ColoredDateTimePicker : DateTimePicker
    {
      /// <summary>
      /// Holds a brush matching BackColor, which WndProc uses to paint the background.
      /// </summary>
      private SolidBrush backBrush = new SolidBrush(SystemColors.Window);

      public ColoredDateTimePicker():
        base()
      {
      }

      public override Color BackColor
      {
        get
        {
          return (base.BackColor);
        }
        set
        {
          // The old brush is disposed before it is replaced, so changing colours repeatedly does
          // not accumulate GDI brushes.
          if (this.backBrush != null)
            this.backBrush.Dispose();

          base.BackColor = value;

          this.backBrush = new SolidBrush(value);

          // Invalidate forces a repaint so the new colour shows at once.
          this.Invalidate();
        }
      }

      protected override void WndProc(ref Message m)
      {
        // For message 0x0014, the client area is filled from the device context passed in WParam,
        // and the message is not passed to the base, so the default handling is replaced.
        if (m.Msg == 0x0014)
        {
          Graphics g = Graphics.FromHdc(m.WParam);
          g.FillRectangle(this.backBrush, this.ClientRectangle);
          g.Dispose();
        }
        else
          base.WndProc(ref m);
      }
    }

    #endregion

    #region VISUAL STUDIO DESIGNER CODE

    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      // Only managed components are released when disposing is true; base.Dispose always runs.
      if (disposing)
      {
        if (this.components != null)
          this.components.Dispose();
      }

      base.Dispose(disposing);
    }

    #region Component Designer generated code
    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.analyzeAfterCheckBox = new System.Windows.Forms.CheckBox();
      this.analyzeAfterRelDateCheckBox = new System.Windows.Forms.CheckBox();
      this.analyzeAfterRelDateComboBox = new System.Windows.Forms.ComboBox();
      this.startDateTimePicker = new Analysis.BaselineFilteringPanel.ColoredDateTimePicker();
      this.analyzeOpenedFilesCheckBox = new System.Windows.Forms.CheckBox();
      this.analyzeCheckedOutFilesCheckBox = new System.Windows.Forms.CheckBox();
      this.analyzeOnlySpecifiedFilesCheckBox = new System.Windows.Forms.CheckBox();
      this.editPatternLinkLabel = new System.Windows.Forms.LinkLabel();
      this.updateButton = new Infragistics.Win.Misc.UltraButton();
      this.cancelButton = new Infragistics.Win.Misc.UltraButton();
      this.resetButton = new Infragistics.Win.Misc.UltraButton();
      this.mainPanel = new System.Windows.Forms.Panel();
      this.mainPanel.SuspendLayout();
      this.SuspendLayout();
      // 
      // analyzeAfterCheckBox
      // 
      this.analyzeAfterCheckBox.AutoSize = true;
      this.analyzeAfterCheckBox.Location = new System.Drawing.Point(8, 36);
      this.analyzeAfterCheckBox.Name = "AnalyzeAfterCheckBox";
      this.analyzeAfterCheckBox.Size = new System.Drawing.Size(134, 13);
      this.analyzeAfterCheckBox.TabIndex = 3;
      this.analyzeAfterCheckBox.Text = "Analyze &files modified since: ";
      this.analyzeAfterCheckBox.CheckedChanged += new System.EventHandler(this.analyzeAfterCheckBox_CheckedChanged);
      // 
      // analyzeAfterRelDateCheckBox
      // 
      this.analyzeAfterRelDateCheckBox.AutoSize = true;
      this.analyzeAfterRelDateCheckBox.Location = new System.Drawing.Point(8, 12);
      this.analyzeAfterRelDateCheckBox.Name = "AnalyzeAfterRelDateCheckBox";
      this.analyzeAfterRelDateCheckBox.Size = new System.Drawing.Size(134, 13);
      this.analyzeAfterRelDateCheckBox.TabIndex = 1;
      this.analyzeAfterRelDateCheckBox.Text = "Analyze files &modified: ";
      this.analyzeAfterRelDateCheckBox.CheckedChanged += new System.EventHandler(this.analyzeAfterRelDateCheckBox_CheckedChanged);
      // 
      // analyzeAfterRelDateComboBox
      // 
      this.analyzeAfterRelDateComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.analyzeAfterRelDateComboBox.Items.AddRange(new object[] {
            "Today",
            "This week",
            "Last 2 weeks",
            "This month"});
      this.analyzeAfterRelDateComboBox.Location = new System.Drawing.Point(190, 10);
      this.analyzeAfterRelDateComboBox.Name = "AnalyzeAfterRelDateComboBox";
      this.analyzeAfterRelDateComboBox.Size = new System.Drawing.Size(100, 20);
      this.analyzeAfterRelDateComboBox.TabIndex = 2;
      this.analyzeAfterRelDateComboBox.SelectedIndex = 0;
      this.analyzeAfterRelDateComboBox.SelectedIndexChanged += 
        new System.EventHandler(this.analyzeAfterRelDateComboBox_SelectedIndexChanged);
      // 
      // startDateTimePicker
      // 
      this.startDateTimePicker.Format = System.Windows.Forms.DateTimePickerFormat.Short;
      this.startDateTimePicker.Location = new System.Drawing.Point(190, 34);
      this.startDateTimePicker.Name = "StartDateTimePicker";
      this.startDateTimePicker.Size = new System.Drawing.Size(100, 20);
      this.startDateTimePicker.TabIndex = 4;
      // 
      // analyzeOpenedFilesCheckBox
      // 
      this.analyzeOpenedFilesCheckBox.AutoSize = true;
      this.analyzeOpenedFilesCheckBox.Location = new System.Drawing.Point(8, 60);
      this.analyzeOpenedFilesCheckBox.Name = "AnalyzeOpenedFilesCheckBox";
      this.analyzeOpenedFilesCheckBox.Size = new System.Drawing.Size(134, 13);
      this.analyzeOpenedFilesCheckBox.TabIndex = 5;
      this.analyzeOpenedFilesCheckBox.Text = "Analyze &opened files";
      this.analyzeOpenedFilesCheckBox.CheckedChanged += new System.EventHandler(this.analyzeAfterCheckBox_CheckedChanged);
      // 
      // analyzeCheckedOutFilesCheckBox
      // 
      this.analyzeCheckedOutFilesCheckBox.AutoSize = true;
      this.analyzeCheckedOutFilesCheckBox.Location = new System.Drawing.Point(8, 84);
      this.analyzeCheckedOutFilesCheckBox.Name = "AnalyzeCheckedOutFilesCheckBox";
      this.analyzeCheckedOutFilesCheckBox.Size = new System.Drawing.Size(134, 13);
      this.analyzeCheckedOutFilesCheckBox.TabIndex = 6;
      this.analyzeCheckedOutFilesCheckBox.Text = "Analyze c&hecked out files";
      this.analyzeCheckedOutFilesCheckBox.CheckedChanged += new System.EventHandler(this.analyzeAfterCheckBox_CheckedChanged);
      // 
      // analyzeOnlySpecifiedFilesCheckBox
      // 
      this.analyzeOnlySpecifiedFilesCheckBox.AutoSize = true;
      this.analyzeOnlySpecifiedFilesCheckBox.Location = new System.Drawing.Point(8, 108);
      this.analyzeOnlySpecifiedFilesCheckBox.Name = "AnalyzeOnlySpecifiedFilesCheckBox";
      this.analyzeOnlySpecifiedFilesCheckBox.Size = new System.Drawing.Size(134, 13);
      this.analyzeOnlySpecifiedFilesCheckBox.TabIndex = 7;
      this.analyzeOnlySpecifiedFilesCheckBox.Text = "Analyze only &specified files";
      // 
      // editPatternLinkLabel
      // 
      this.editPatternLinkLabel.AutoSize = true;
      this.editPatternLinkLabel.Location = new System.Drawing.Point(180, 109);
      this.editPatternLinkLabel.Name = "EditPatternLinkLabel";
      this.editPatternLinkLabel.Size = new System.Drawing.Size(145, 13);
      this.editPatternLinkLabel.TabIndex = 8;
      this.editPatternLinkLabel.Text = "Edit pattern";
      this.editPatternLinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.editPatternLinkLabel_LinkClicked);
      // 
      // updateButton
      // 
      this.updateButton.Location = new System.Drawing.Point(135, 144);
      this.updateButton.Name = "UpdateButton";
      this.updateButton.Size = new System.Drawing.Size(74, 25);
      this.updateButton.TabIndex = 23;
      this.updateButton.Text = "&Update";
      this.updateButton.Click += new System.EventHandler(this.updateButton_Click);
      // 
      // cancelButton
      // 
      this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.cancelButton.Location = new System.Drawing.Point(216, 144);
      this.cancelButton.Name = "CancelButton";
      this.cancelButton.Size = new System.Drawing.Size(74, 25);
      this.cancelButton.TabIndex = 25;
      this.cancelButton.Text = "&Cancel";
      this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
      // 
      // resetButton
      // 
      this.resetButton.Location = new System.Drawing.Point(216, 120);
      this.resetButton.Name = "ResetButton";
      this.resetButton.Size = new System.Drawing.Size(74, 25);
      this.resetButton.TabIndex = 26;
      this.resetButton.Text = "&Reset";
      this.resetButton.Click += new System.EventHandler(this.resetButton_Click);
      this.resetButton.Enabled = false;
      // 
      // mainPanel
      // 
      this.mainPanel.AutoSize = true;
      this.mainPanel.Controls.Add(this.analyzeAfterRelDateCheckBox);
      this.mainPanel.Controls.Add(this.analyzeAfterRelDateComboBox);
      this.mainPanel.Controls.Add(this.analyzeAfterCheckBox);
      this.mainPanel.Controls.Add(this.startDateTimePicker);
      this.mainPanel.Controls.Add(this.analyzeOpenedFilesCheckBox);
      this.mainPanel.Controls.Add(this.analyzeCheckedOutFilesCheckBox);
      this.mainPanel.Controls.Add(this.analyzeOnlySpecifiedFilesCheckBox);
      this.mainPanel.Controls.Add(this.editPatternLinkLabel);
      this.mainPanel.Controls.Add(this.resetButton);
      this.mainPanel.Controls.Add(this.updateButton);
      this.mainPanel.Controls.Add(this.cancelButton);
      this.mainPanel.Location = new System.Drawing.Point(1, 1);
      this.mainPanel.Name = "MainPanel";
      this.mainPanel.Size = new System.Drawing.Size(243, 81);
      this.mainPanel.TabIndex = 0;
      // 
      // BaselineFilteringPanel
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.AutoSize = true;
      this.Controls.Add(this.mainPanel);
      this.Name = "BaselineFilteringPanelUserControl";
      this.Size = new System.Drawing.Size(246, 254);
      this.mainPanel.ResumeLayout(false);
      this.mainPanel.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();

    }
    #endregion

    #endregion
  }
}
