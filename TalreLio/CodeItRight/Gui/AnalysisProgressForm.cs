/*
 * Shows a borderless, draggable window that tracks an analysis run through two progress bars, one
 * for the current step and one for the whole run, plus the elapsed time, an estimated total time,
 * memory use and the violation count. The constructor subscribes to six progress events of the
 * status bar service, and each handler moves itself onto the UI thread before it reads that
 * service's counters and message. The form closes itself with an OK result when the overall
 * progress ends, unless the thread service reports caching. Closing unsubscribes the handlers and
 * logs the elapsed time and memory.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using Infragistics.Win.Misc;
using TalreLio.Core;
using TalreLio.Core.ExceptionHandling;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using Support;

namespace TalreLio.CodeItRight.Gui {
  public sealed class AnalysisProgressForm : Form {
    public AnalysisProgressForm(Icon appIco) {
      // This flag must be set before InitializeComponent, which creates and adds the memory labels
      // only when it is true.
      mIsVs2005Style = true;

      mStatus = ServiceManager.Services.GetService(typeof(IStatusBarService)) as IStatusBarService;
      
      //
      // Required for Windows Form Designer support
      //
      InitializeComponent();

      pctIcon.Image = appIco.ToBitmap();

      // The form stays subscribed while hidden, so the bars keep updating after Hide is pressed.
      mStatus.StartProgress += OnAnalysisStatusServiceProgressStarted;
      mStatus.Progress += OnAnalysisStatusServiceProgressProgressed;
      mStatus.FinishProgress += OnAnalysisStatusServiceProgressFinished;
      mStatus.TotalStartProgress += OnAnalysisStatusServiceTotalProgressStarted;
      mStatus.TotalProgress += OnAnalysisStatusServiceTotalProgressProgressed;
      mStatus.TotalFinishProgress += OnAnalysisStatusServiceTotalProgressFinished;

      // Both bars are seeded from the service's current counters, so a form opened partway through
      // a run starts at the present position.
      ProgressBar.Minimum = 0;
      ProgressBar.Maximum = mStatus.Total;
      ProgressBar.Value = mStatus.Value;

      TotalProgressBar.Minimum = 0;
      TotalProgressBar.Maximum = mStatus.TotalTotal;
      TotalProgressBar.Value = mStatus.TotalValue;

      SetHeaderText(mStatus.Message);

      IThemeService themeService = (IThemeService)ServiceManager.Services.GetService(typeof(IThemeService));
      if (themeService != null) {
        themeService.ThemeChanged -= new EventHandler(AnalysisStatusServiceThemeChanged);
      }
      AnalysisStatusServiceApplyTheme();
    }
    protected override void Dispose(bool disposing) {
      base.Dispose(disposing);
      if (disposing) {
        IThemeService themeService = (IThemeService)ServiceManager.Services.GetService(typeof(IThemeService));
        if (themeService != null) {
          themeService.ThemeChanged -= new EventHandler(AnalysisStatusServiceThemeChanged);
        }
      }
    }

    #region Windows Form Designer generated code
    private void InitializeComponent() {
      this.pctIcon = new System.Windows.Forms.PictureBox();
      this.panelProgressBar = new System.Windows.Forms.Panel();
      this.ProgressBar = new ProgressBarControl();
      this.TotalPanelProgressBar = new System.Windows.Forms.Panel();
      this.TotalProgressBar = new ProgressBarControl();
      this.HeaderLabel = new System.Windows.Forms.Label();
      this.ProgressLabel = new System.Windows.Forms.Label();
      this.EllapsedTimeLabel = new System.Windows.Forms.Label();
      this.EllapsedTimeInfoLabel = new System.Windows.Forms.Label();
      this.EstimatedTotalTimeLabel = new System.Windows.Forms.Label();
      this.EstimatedTotalTimeInfoLabel = new System.Windows.Forms.Label();
      this.CancelButton = new UltraButton();
      this.CancelButtonCancel = new UltraButton();
      if (mIsVs2005Style) {
        this.MemoryLabel = new System.Windows.Forms.Label();
        this.MemoryInfoLabel = new System.Windows.Forms.Label();
      }
      this.ViolationsLabel = new System.Windows.Forms.Label();
      this.ViolationsInfoLabel = new System.Windows.Forms.Label();
      this.panelProgressBar.SuspendLayout();
      this.TotalPanelProgressBar.SuspendLayout();
      this.SuspendLayout();

      this.pctIcon.Location = new System.Drawing.Point(14, 14);
      this.pctIcon.Name = "pictureBox1";
      this.pctIcon.Size = new System.Drawing.Size(32, 32);
      this.pctIcon.TabIndex = 0;
      this.pctIcon.TabStop = false;
      this.pctIcon.MouseDown += new MouseEventHandler(PanelMouseDown);
      this.pctIcon.MouseMove += new MouseEventHandler(PanelMouseMove);

      this.HeaderLabel.Location = new System.Drawing.Point(61, 16);
      this.HeaderLabel.Name = "HeaderLabel";
      this.HeaderLabel.AutoSize = false;
      this.HeaderLabel.Font = new Font(Font, FontStyle.Bold);
      this.HeaderLabel.Size = new System.Drawing.Size(374, 15);
      this.HeaderLabel.TabIndex = 1;
      this.HeaderLabel.Text = "";
      this.HeaderLabel.MouseDown += new MouseEventHandler(PanelMouseDown);
      this.HeaderLabel.MouseMove += new MouseEventHandler(PanelMouseMove);

      this.ProgressLabel.Location = new System.Drawing.Point(61, 45);
      this.ProgressLabel.Name = "ProgressLabel";
      this.ProgressLabel.Size = new System.Drawing.Size(374, 15);
      this.ProgressLabel.TabIndex = 2;
      this.ProgressLabel.MouseDown += new MouseEventHandler(PanelMouseDown);
      this.ProgressLabel.MouseMove += new MouseEventHandler(PanelMouseMove);

      this.panelProgressBar.Controls.Add(this.ProgressBar);
      this.panelProgressBar.Location = new System.Drawing.Point(61, 74);
      this.panelProgressBar.Name = "panel1";
      this.panelProgressBar.Size = new System.Drawing.Size(371, 20);
      this.panelProgressBar.TabIndex = 3;
      this.panelProgressBar.MouseDown += new MouseEventHandler(PanelMouseDown);
      this.panelProgressBar.MouseMove += new MouseEventHandler(PanelMouseMove);

      // 
      // progressBar1
      // 
      this.ProgressBar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
        | System.Windows.Forms.AnchorStyles.Right)));
      this.ProgressBar.Location = new System.Drawing.Point(0, 0);
      this.ProgressBar.Maximum = 0;
      this.ProgressBar.Minimum = 0;
      this.ProgressBar.Name = "progressBar1";
      this.ProgressBar.Size = new System.Drawing.Size(367, 15);
      this.ProgressBar.TabIndex = 4;
      this.ProgressBar.Value = 0;
      this.ProgressBar.MouseDown += new MouseEventHandler(PanelMouseDown);
      this.ProgressBar.MouseMove += new MouseEventHandler(PanelMouseMove);

      // 
      // panel2
      // 
      this.TotalPanelProgressBar.Controls.Add(this.TotalProgressBar);
      this.TotalPanelProgressBar.Location = new System.Drawing.Point(61, 102);
      this.TotalPanelProgressBar.Name = "panel2";
      this.TotalPanelProgressBar.Size = new System.Drawing.Size(371, 25);
      this.TotalPanelProgressBar.TabIndex = 5;
      this.TotalPanelProgressBar.MouseDown += new MouseEventHandler(PanelMouseDown);
      this.TotalPanelProgressBar.MouseMove += new MouseEventHandler(PanelMouseMove);

      // 
      // progressBar2
      // 
      this.TotalProgressBar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
        | System.Windows.Forms.AnchorStyles.Right)));
      this.TotalProgressBar.Location = new System.Drawing.Point(0, 0);
      this.TotalProgressBar.Maximum = 0;
      this.TotalProgressBar.Minimum = 0;
      this.TotalProgressBar.Name = "progressBar2";
      this.TotalProgressBar.Size = new System.Drawing.Size(367, 15);
      this.TotalProgressBar.TabIndex = 6;
      this.TotalProgressBar.Value = 0;
      this.TotalProgressBar.MouseDown += new MouseEventHandler(PanelMouseDown);
      this.TotalProgressBar.MouseMove += new MouseEventHandler(PanelMouseMove);

      // 
      // EllapsedTimeLabel
      // 
      this.EllapsedTimeLabel.AutoSize = true;
      this.EllapsedTimeLabel.Location = new System.Drawing.Point(61, 135);
      this.EllapsedTimeLabel.Name = "ElapsedTimeLabel";
      this.EllapsedTimeLabel.AutoSize = true;
      this.EllapsedTimeLabel.Size = new System.Drawing.Size(150, 21);
      this.EllapsedTimeLabel.TabIndex = 7;
      this.EllapsedTimeLabel.Text = "Elapsed Time: ";
      this.EllapsedTimeLabel.MouseDown += new MouseEventHandler(PanelMouseDown);
      this.EllapsedTimeLabel.MouseMove += new MouseEventHandler(PanelMouseMove);
      // 
      // EllapsedTimeInfoLabel
      // 
      this.EllapsedTimeInfoLabel.Location = new System.Drawing.Point(61, 135);
      this.EllapsedTimeInfoLabel.Name = "ElapsedTimeInfoLabel";
      this.EllapsedTimeInfoLabel.AutoSize = true;
      this.EllapsedTimeInfoLabel.Size = new System.Drawing.Size(155, 21);
      this.EllapsedTimeInfoLabel.TabIndex = 7;
      this.EllapsedTimeInfoLabel.Text = "0:00:00";
      this.EllapsedTimeInfoLabel.MouseDown += new MouseEventHandler(PanelMouseDown);
      this.EllapsedTimeInfoLabel.MouseMove += new MouseEventHandler(PanelMouseMove);

      // 
      // EstimatedTotalTimeLabel
      // 
      this.EstimatedTotalTimeLabel.AutoSize = true;
      this.EstimatedTotalTimeLabel.Location = new System.Drawing.Point(250, 135);
      this.EstimatedTotalTimeLabel.Name = "EstimatedTotalTimeLabel";
      this.EstimatedTotalTimeLabel.AutoSize = true;
      this.EstimatedTotalTimeLabel.Size = new System.Drawing.Size(150, 21);
      this.EstimatedTotalTimeLabel.TabIndex = 8;
      this.EstimatedTotalTimeLabel.Text = "Estimated Total: ";
      this.EstimatedTotalTimeLabel.MouseDown += new MouseEventHandler(PanelMouseDown);
      this.EstimatedTotalTimeLabel.MouseMove += new MouseEventHandler(PanelMouseMove);
      // 
      // EstimatedTotalTimeInfoLabel
      // 
      this.EstimatedTotalTimeInfoLabel.Location = new System.Drawing.Point(250, 135);
      this.EstimatedTotalTimeInfoLabel.Name = "EstimatedTotalTimeLabel";
      this.EstimatedTotalTimeInfoLabel.AutoSize = true;
      this.EstimatedTotalTimeInfoLabel.Size = new System.Drawing.Size(155, 21);
      this.EstimatedTotalTimeInfoLabel.TabIndex = 8;
      this.EstimatedTotalTimeInfoLabel.Text = "0:00:00";
      this.EstimatedTotalTimeInfoLabel.MouseDown += new MouseEventHandler(PanelMouseDown);
      this.EstimatedTotalTimeInfoLabel.MouseMove += new MouseEventHandler(PanelMouseMove);

      // 
      // CancelButton
      // 
      this.CancelButton.Location = new System.Drawing.Point(354, 163);
      this.CancelButton.Name = "HideButton";
      this.CancelButton.Size = new System.Drawing.Size(74, 25);
      this.CancelButton.TabIndex = 14;
      this.CancelButton.Text = "&Hide";
      this.CancelButton.Click += new EventHandler(CancelButtonClick);
      this.CancelButton.ShowFocusRect = false;

      // 
      // cancelButton
      // 
      this.CancelButtonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.CancelButtonCancel.Location = new System.Drawing.Point(184, 187);
      this.CancelButtonCancel.Name = "CanelBtn";
      this.CancelButtonCancel.Size = new System.Drawing.Size(74, 25);
      this.CancelButtonCancel.TabIndex = 15;
      this.CancelButtonCancel.Text = "&Cancel";
      this.CancelButtonCancel.Click += new EventHandler(CancelButtonCancelClick);
      this.CancelButtonCancel.Enabled = false;

      if (mIsVs2005Style) {
        // 
        // MemoryLabel
        // 
        this.MemoryLabel.AutoSize = true;
        this.MemoryLabel.Location = new System.Drawing.Point(61, 160);
        this.MemoryLabel.Name = "MemoryLabel";
        this.MemoryLabel.AutoSize = true;
        this.MemoryLabel.Size = new System.Drawing.Size(100, 15);
        this.MemoryLabel.TabIndex = 1;
        this.MemoryLabel.Text = "Memory:";
        // 
        // MemoryInfoLabel
        // 
        this.MemoryInfoLabel.Location = new System.Drawing.Point(16, 160);
        this.MemoryInfoLabel.Name = "MemoryInfoLabel";
        this.MemoryInfoLabel.AutoSize = true;
        this.MemoryInfoLabel.Size = new System.Drawing.Size(100, 15);
        this.MemoryInfoLabel.TabIndex = 1;
        this.MemoryInfoLabel.Text = "";
      }
      // 
      // ViolationsLabel
      // 
      this.ViolationsLabel.AutoSize = true;
      this.ViolationsLabel.Location = new System.Drawing.Point(250, 160);
      this.ViolationsLabel.Name = "ViolationsLabel";
      this.ViolationsLabel.AutoSize = true;
      this.ViolationsLabel.Size = new System.Drawing.Size(100, 15);
      this.ViolationsLabel.TabIndex = 1;
      this.ViolationsLabel.Text = "Violations:";
      // 
      // ViolationsInfoLabel
      // 
      this.ViolationsInfoLabel.Location = new System.Drawing.Point(250, 160);
      this.ViolationsInfoLabel.Name = "ViolationsInfoLabel";
      this.ViolationsInfoLabel.AutoSize = true;
      this.ViolationsInfoLabel.Size = new System.Drawing.Size(100, 15);
      this.ViolationsInfoLabel.TabIndex = 1;
      this.ViolationsInfoLabel.Text = "";

      base.CancelButton = this.CancelButtonCancel;
      this.ClientSize = new Size(440, 222);
      this.ControlBox = false;
      this.Controls.Add(this.CancelButton);
      this.Controls.Add(this.HeaderLabel);
      this.Controls.Add(this.panelProgressBar);
      this.Controls.Add(this.TotalPanelProgressBar);
      this.Controls.Add(this.ProgressLabel);
      this.Controls.Add(this.pctIcon);
      this.Controls.Add(this.CancelButtonCancel);
      this.Controls.Add(this.EllapsedTimeLabel);
      this.Controls.Add(this.EstimatedTotalTimeLabel);
      this.Controls.Add(this.EllapsedTimeInfoLabel);
      this.Controls.Add(this.EstimatedTotalTimeInfoLabel);
      if (mIsVs2005Style) {
        this.Controls.Add(this.MemoryLabel);
        this.Controls.Add(this.MemoryInfoLabel);
      }
      this.Controls.Add(this.ViolationsLabel);
      this.Controls.Add(this.ViolationsInfoLabel);
      this.Font = new Font("Tahoma", 8.25f);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "AnalysisProgressForm";
      this.ShowInTaskbar = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
      this.FormClosing += new FormClosingEventHandler(AnalysisStatusServiceClosing);
      this.MouseDown += new MouseEventHandler(PanelMouseDown);
      this.MouseMove += new MouseEventHandler(PanelMouseMove);
      this.Load += new EventHandler(AnalysisStatusServiceLoad);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.AutoScaleDimensions = new SizeF(6f, 13f);

      this.panelProgressBar.ResumeLayout(false);
      this.TotalPanelProgressBar.ResumeLayout(false);
      this.ResumeLayout(false);
    }

    /// <summary>
    /// Moves the form by how far the cursor has moved since the press, measured in the sender's own
    /// coordinates. For example, a press at X 10 followed by a move to X 25 shifts the form 15
    /// pixels right. The control moves with the form, so the cursor returns to X 10 and the offset
    /// stays fixed.
    /// </summary>
    void PanelMouseMove(object sender, MouseEventArgs e) {
      if (e.Button == MouseButtons.Left) {
        this.Left = Left - (mPrevX - e.X);
        this.Top = Top - (mPrevY - e.Y);
      }
    }

    /// <summary>
    /// Records the press point that PanelMouseMove uses as its anchor; it is wired to the form and
    /// every child control, so any of them can be used to drag.
    /// </summary>
    void PanelMouseDown(object sender, MouseEventArgs e) {
      mPrevX = e.X;
      mPrevY = e.Y;
    }

    #endregion

    // Controls
    private System.Windows.Forms.PictureBox pctIcon;
    private ProgressBarControl ProgressBar;
    private ProgressBarControl TotalProgressBar;
    private UltraButton CancelButton;
    private UltraButton CancelButtonCancel;
    private System.Windows.Forms.Label ProgressLabel;
    private System.Windows.Forms.Label HeaderLabel;
    private System.Windows.Forms.Panel panelProgressBar;
    private System.Windows.Forms.Panel TotalPanelProgressBar;
    private System.Windows.Forms.Label EllapsedTimeLabel;
    private System.Windows.Forms.Label EstimatedTotalTimeLabel;
    private System.Windows.Forms.Label EllapsedTimeInfoLabel;
    private System.Windows.Forms.Label EstimatedTotalTimeInfoLabel;
    private System.Windows.Forms.Label MemoryLabel;
    private System.Windows.Forms.Label MemoryInfoLabel;
    private System.Windows.Forms.Label ViolationsLabel;
    private System.Windows.Forms.Label ViolationsInfoLabel;

    // Fields
    private bool mIsHided = false;
    private bool mIsVs2005Style = false;
    private IStatusBarService mStatus;

    /// <summary>
    /// Set in ticks when overall progress starts; SetProgressText measures elapsed time from this
    /// value.
    /// </summary>
    private long mAnalysisStartTime;
    private int mPrevX;
    private int mPrevY;
    /// <summary>
    /// Stays Color.Empty until a theme is applied; OnPaint draws the border in this colour.
    /// </summary>
    private Color mThemeBorderColor = Color.Empty;

    #region Public Methods
    /// <summary>
    /// Raised by the Cancel button; the form does not stop the analysis itself.
    /// </summary>
    public event System.ComponentModel.CancelEventHandler CancelPressed;

    public bool IsHided {
      get {
        return mIsHided;
      }
    }

    public bool EnableCancel {
      get {
        if (CancelButtonCancel != null) {
          return CancelButtonCancel.Enabled;
        }
        return false;
      }
      set {
        if (CancelButtonCancel != null) {
          CancelButtonCancel.Enabled = value;
          // DoEvents lets the button repaint at once, even while the UI thread is busy with the
          // run.
          Application.DoEvents();
        }
      }
    }
    #endregion

    #region Services Handlers
    void AnalysisStatusServiceApplyTheme() {
      // Theme colours are applied only when Constants.Version is one of these four values; for any
      // other value the form keeps its default colours.
      if (TalreLio.Core.Constants.Version == "11.0" || TalreLio.Core.Constants.Version == "12.0" || TalreLio.Core.Constants.Version == "14.0" || TalreLio.Core.Constants.Version == "15.0") {
        IThemeService themeService = (IThemeService)ServiceManager.Services.GetService(typeof(IThemeService));
        this.ForeColor = themeService.GetPlainTextForeColor();
        this.BackColor = themeService.GetThemedColor("WindowBackColor", SystemColors.Control);

        this.CancelButton.UseAppStyling = false;
        this.CancelButton.Appearance.ForeColor = themeService.GetPlainTextForeColor();
        this.CancelButton.Appearance.BackColor = themeService.GetButtonFaceColor();
        this.CancelButton.Appearance.BackColor2 = themeService.GetButtonShadowColor();
        this.CancelButton.ButtonStyle = Infragistics.Win.UIElementButtonStyle.Button3D;

        this.CancelButtonCancel.UseAppStyling = false;
        this.CancelButtonCancel.Appearance.ForeColor = themeService.GetPlainTextForeColor();
        this.CancelButtonCancel.Appearance.BackColor = themeService.GetButtonFaceColor();
        this.CancelButtonCancel.Appearance.BackColor2 = themeService.GetButtonShadowColor();
        this.CancelButtonCancel.ButtonStyle = Infragistics.Win.UIElementButtonStyle.Flat;

        mThemeBorderColor = Color.FromArgb(0x00, 0x7a, 0xcc);
      }
    }
    /// <summary>
    /// The info labels are placed 5 pixels past the right edge of their auto-sized captions, which
    /// works only once the captions have been measured. The memory and violation values are then
    /// lined up under the elapsed and estimated values.
    /// </summary>
    void AnalysisStatusServiceLoad(object sender, EventArgs e) {
      EllapsedTimeInfoLabel.Left = EllapsedTimeLabel.Left + EllapsedTimeLabel.Width + 5;
      EstimatedTotalTimeInfoLabel.Left = EstimatedTotalTimeLabel.Left + EstimatedTotalTimeLabel.Width + 5;
      if (mIsVs2005Style) {
        MemoryInfoLabel.Left = EllapsedTimeInfoLabel.Left;
      }
      ViolationsInfoLabel.Left = EstimatedTotalTimeInfoLabel.Left;
      Refresh();
    }

    void AnalysisStatusServiceClosing(object sender, FormClosingEventArgs e) {
      mStatus.StartProgress -= OnAnalysisStatusServiceProgressStarted;
      mStatus.Progress -= OnAnalysisStatusServiceProgressProgressed;
      mStatus.FinishProgress -= OnAnalysisStatusServiceProgressFinished;
      mStatus.TotalStartProgress -= OnAnalysisStatusServiceTotalProgressStarted;
      mStatus.TotalProgress -= OnAnalysisStatusServiceTotalProgressProgressed;
      mStatus.TotalFinishProgress -= OnAnalysisStatusServiceTotalProgressFinished;

      // Passing true forces a collection first, so the logged figure leaves out garbage that can
      // be freed. Integer division rounds down to whole megabytes, so 157,286,400 bytes are logged
      // as 150 Mb.
      long memory = GC.GetTotalMemory(true);

      string timespan = this.EllapsedTimeInfoLabel.Text.Clone() as string;
      string log = "Time elapsed: " + timespan + ", Memory used: " + (memory / 1024 / 1024) + " Mb";

      UnhandledExceptionManager.LogHandler(log);

    }
    /// <summary>
    /// Only hides the form. FormClosing does not run, so the handlers stay attached and the run
    /// carries on.
    /// </summary>
    void CancelButtonClick(object sender, EventArgs e) {
      mIsHided = true;
      Hide();
    }

    /// <summary>
    /// Handlers get a CancelEventArgs that already has Cancel set to true.
    /// </summary>
    void CancelButtonCancelClick(object sender, EventArgs e) {
      Boolean cancel = true;
      if (CancelPressed != null) {
        CancelPressed(this, new System.ComponentModel.CancelEventArgs(cancel));
      }
    }
    /// <summary>
    /// Every progress handler follows the same pattern. It returns at once on a disposed form,
    /// re-invokes itself on the UI thread when called from another thread, and swallows any
    /// exception.
    /// </summary>
    void OnAnalysisStatusServiceProgressStarted(object sender, EventArgs e) {
      try {
        if (this.IsDisposed) {
          return;
        }
        if (this.InvokeRequired == true) {
          this.Invoke(new EventHandler(OnAnalysisStatusServiceProgressStarted),
                      new object[] { sender, e });
        } else {
          ProgressBar.Minimum = 0;
          ProgressBar.Maximum = mStatus.Total;
          ProgressBar.Value = 0;
          SetHeaderText(mStatus.Message);
          Application.DoEvents();
        }
      }
      catch (Exception) { }
    }

    void OnAnalysisStatusServiceProgressProgressed(object sender, EventArgs e) {
      try {
        if (this.IsDisposed) {
          return;
        }

        if (this.InvokeRequired == true) {
          // The status service passes the current file's text as the event sender, so it is
          // forwarded as a string, or as null when the sender is not a string.
          this.Invoke(new UpdateProgressHandler(SetProgressText),
                      new object[] { sender as String });

        } else {
          SetProgressText(sender as String);
        }
      }
      catch (Exception) { }

    }

    /// <summary>
    /// A maximum of 0 means the bar's range was never set or was zero when the step started, so it
    /// is filled in from the service on first use.
    /// </summary>
    void SetProgressText(String text) {

      if (ProgressBar.Maximum == 0) {
        ProgressBar.Maximum = mStatus.Total;
      }
      ProgressBar.Value = mStatus.Value;

      if (TotalProgressBar.Maximum == 0) {
        TotalProgressBar.Maximum = mStatus.TotalTotal;
      }
      TotalProgressBar.Value = mStatus.TotalValue;

      SetHeaderText(mStatus.Message);

      if (text != null) {
        SetProgressFile(text);
      }

      // Ellapsed time
      Int64 time = ((DateTime.Now.Ticks) - mAnalysisStartTime);
      // Hours is only the hours part of the span, so runs of a day or more show the hours left
      // over after whole days.
      TimeSpan ellapsedTime = TimeSpan.FromTicks(time);

      string s0 = ellapsedTime.Seconds.ToString();
      if (s0.Length == 1) {
        s0 = "0" + s0;
      }

      // Formats the time as H:MM:SS; for example, 1 hour 5 minutes 7 seconds becomes "1:05:07".
      SetEllapsedTimeInfoText(ellapsedTime.Hours + ":" + ellapsedTime.Minutes.ToString().PadLeft(2, '0') + ":" + s0.PadLeft(2, '0'));

      // The estimate needs a non-zero completed count and total. Otherwise it would divide by
      // zero, so the estimated, memory and violation labels keep their previous values.
      if (mStatus.TotalValue != 0) {
        if (mStatus.TotalTotal != 0) {
          Int64 estimatedTime = time;
          try {
            // Divides the elapsed time by the fraction done. For example, 2 minutes elapsed with 1
            // of 4 items done gives 2 / 0.25 = 8 minutes, shown as "0:08:00".
            estimatedTime = (Int64)(time / (((double)mStatus.TotalValue) / ((double)mStatus.TotalTotal)));
          } catch(Exception) {
          }
          ellapsedTime = TimeSpan.FromTicks(estimatedTime);

          string s = ellapsedTime.Seconds.ToString();
          if (s.Length == 1) {
            s = "0" + s;
          }
          SetEstimatedTotalTimeInfoText(ellapsedTime.Hours + ":" + ellapsedTime.Minutes.ToString().PadLeft(2, '0') + ":" + s.PadLeft(2, '0'));
          if (mIsVs2005Style) {
            long memory = GC.GetTotalMemory(false);
            MemoryInfoLabel.Text = ((memory / 1024 / 1024)) + " Mb";
          }

          IAnalyzeService analyzeService = (IAnalyzeService)ServiceManager.Services.GetService(typeof(IAnalyzeService));
          if (analyzeService != null) {
            // The count is shown only when it is above zero; the label is cleared when the count
            // is zero or the analyze service is missing.
            if (analyzeService.TotalViolations > 0) {
              ViolationsInfoLabel.Text = analyzeService.TotalViolations.ToString();
              return;
            }
          }
          ViolationsInfoLabel.Text = String.Empty;
        }
      }
    }

    void OnAnalysisStatusServiceProgressFinished(object sender, EventArgs e) {
      try {
        if (this.IsDisposed) {
          return;
        }

        if (this.InvokeRequired == true) {
          this.Invoke(new EventHandler(OnAnalysisStatusServiceProgressFinished),
                      new object[] { sender, e });
        } else {
          // Fills the step bar to its maximum, whatever value the service last reported.
          ProgressBar.Minimum = 0;
          ProgressBar.Value = ProgressBar.Maximum;
        }
      }
      catch (Exception) { }
    }

    void OnAnalysisStatusServiceTotalProgressStarted(object sender, EventArgs e) {
      try {
        if (this.IsDisposed) {
          return;
        }

        if (this.InvokeRequired == true) {
          this.Invoke(new EventHandler(OnAnalysisStatusServiceTotalProgressStarted),
                      new object[] { sender, e });
        } else {
          TotalProgressBar.Minimum = 0;
          TotalProgressBar.Maximum = mStatus.TotalTotal;
          TotalProgressBar.Value = 0;
          SetHeaderText(mStatus.Message);
          // Restarts the elapsed-time clock, so each overall run is timed from the point it
          // starts.
          mAnalysisStartTime = DateTime.Now.Ticks;
        }
      }
      catch (Exception) { }
    }

    void OnAnalysisStatusServiceTotalProgressProgressed(object sender, EventArgs e) {
      try {
        if (this.IsDisposed) {
          return;
        }

        if (this.InvokeRequired == true) {
          this.Invoke(new EventHandler(OnAnalysisStatusServiceTotalProgressProgressed),
                      new object[] { sender, e });
        } else {
          // Fills in the overall bar's maximum when it is still zero, as SetProgressText does.
          if (TotalProgressBar.Maximum == 0) {
            TotalProgressBar.Maximum = mStatus.TotalTotal;
          }
          TotalProgressBar.Value = mStatus.TotalValue;
          SetHeaderText(mStatus.Message);
        }
      }
      catch (Exception) { }
    }

    void OnAnalysisStatusServiceTotalProgressFinished(object sender, EventArgs e) {
      try {
        if (this.IsDisposed) {
          return;
        }

        if (this.InvokeRequired == true) {
          this.Invoke(new EventHandler(OnAnalysisStatusServiceTotalProgressFinished),
                      new object[] { sender, e });
        } else {
          TotalProgressBar.Minimum = 0;
          TotalProgressBar.Value = TotalProgressBar.Maximum;
          IThreadService threadService = (IThreadService)ServiceManager.Services.GetService(typeof(IThreadService));
          // When the thread service is caching, the form stays open after the run ends; otherwise
          // it closes with an OK result.
          if (!threadService.Caching) {
            this.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.Close();
          }
        }
      }
      catch (Exception) { }
    }
    #endregion

    // Helping methods
    private delegate void UpdateProgressHandler(string text);
    /// <summary>
    /// SetProgressFile, SetHeaderText and the two time setters touch controls directly, so they
    /// must run on the UI thread. SetProgressText calls them only after the handlers have switched
    /// to it.
    /// </summary>
    void SetProgressFile(String text) {
      ProgressLabel.Text = text;
    }
    private delegate void SetTextHandler(string value);
    void SetHeaderText(String text) {
      HeaderLabel.Text = text;
    }
    void SetEllapsedTimeInfoText(string value) {
      EllapsedTimeInfoLabel.Text = value;
    }
    void SetEstimatedTotalTimeInfoText(string value) {
      EstimatedTotalTimeInfoLabel.Text = value;
    }
    /// <summary>
    /// Re-applies the theme colours whenever this handler is invoked.
    /// </summary>
    void AnalysisStatusServiceThemeChanged(object sender, EventArgs e) {
      AnalysisStatusServiceApplyTheme();
    }
    /// <summary>
    /// Paints only a one-pixel solid border around the client area in the theme colour.
    /// </summary>
    protected override void OnPaint(PaintEventArgs e) {
      ControlPaint.DrawBorder(e.Graphics, this.ClientRectangle, mThemeBorderColor, ButtonBorderStyle.Solid);
    }
  }
}
