/*
 * Shows a borderless, draggable progress dialog that mirrors the status bar service: the upper bar
 * tracks the current step (Total/Value) and the lower bar tracks the whole run
 * (TotalTotal/TotalValue). The constructor seeds both bars from the service's current values and
 * subscribes to its six progress events. Each handler re-queues itself onto the UI thread with
 * BeginInvoke, returns early once the form is disposed and swallows exceptions. Elapsed time
 * counts from the last TotalStartProgress, and the estimated total scales elapsed time by the
 * fraction of the run done. When the whole run finishes, the form closes itself with OK unless the
 * thread service is caching; on closing it unsubscribes and logs time and memory.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;

namespace TalreLio.GhostDoc.Gui
{
    public sealed class AnalysisProgressForm : Form
    {
        /// <summary>
        /// Lets Echo be queued through BeginInvoke with a single string argument.
        /// </summary>
        private delegate void SetTextDelegate(string text);
        private delegate void SetEcho(string value);

        #region Controls

        private System.Windows.Forms.Label ProgressLabel;
        private System.Windows.Forms.Label HeaderLabel;
        private Infragistics.Win.Misc.UltraButton HideButton;
        private Infragistics.Win.Misc.UltraButton CancelBtn;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Panel panel2;
        private CustomProgressBar progressBar1;
        private CustomProgressBar progressBar2;
        private System.Windows.Forms.Label ElapsedTimeLabel;
        private System.Windows.Forms.Label EstimatedTotalTimeLabel;
        private System.Windows.Forms.Label ElapsedTimeInfoLabel;
        private System.Windows.Forms.Label EstimatedTotalTimeInfoLabel;
        private System.Windows.Forms.Label MemoryLabel;
        private System.Windows.Forms.Label MemoryInfoLabel;

        #endregion

        #region Fields

        /// <summary>
        /// InitializeComponent reads this to decide whether the memory labels exist at all; Resize,
        /// Echo and ShowMemory touch those labels, so it must already be true when the form is
        /// built if they are to be used.
        /// </summary>
        private bool showMemory;
        private IStatusBarService statusBarService;
        /// <summary>
        /// DateTime.Now ticks recorded by TotalStartProgressHandler; Echo subtracts it to get
        /// elapsed time, and it is zero until that handler first runs.
        /// </summary>
        private long ticks;
        /// <summary>
        /// Set only by the Hide button and exposed through IsHided; nothing resets it.
        /// </summary>
        private bool isBeingHided;
        /// <summary>
        /// Cursor position inside the pressed control at MouseDown; MouseMove compares the current
        /// position in that same control against it to drag the form.
        /// </summary>
        private int left;
        private int top;
        /// <summary>
        /// Painted by OnPaint as the one-pixel frame; ApplyTheme replaces it when themes apply.
        /// </summary>
        private Color borderColor = SystemColors.ControlDark;

        #endregion

        public AnalysisProgressForm(Icon appIco)
        {
            // Must be assigned before InitializeComponent, which checks it when creating and
            // adding the memory labels.
            showMemory = true;

            #region Services

            // The service has to be registered: a null result makes the event subscriptions below
            // throw a NullReferenceException.
            this.statusBarService = (IStatusBarService)ServiceManager.Services.GetService(typeof(IStatusBarService));

            #endregion

            InitializeComponent();

            // appIco must not be null.
            pictureBox1.Image = appIco.ToBitmap();

            #region Service Events

            // These six handlers are detached again in FormClosingEventHandler.
            statusBarService.StartProgress += new EventHandler(OnStartProgressHandler);
            statusBarService.Progress += new EventHandler(OnProgressHandler);
            statusBarService.FinishProgress += new EventHandler(OnFinishProgressHandler);

            statusBarService.TotalStartProgress += new EventHandler(TotalStartProgressHandler);
            statusBarService.TotalProgress += new EventHandler(OnTotalProgressHandler);
            statusBarService.TotalFinishProgress += new EventHandler(OnTotalFinishProgressHandler);

            #endregion

            #region ProgressBars

            // Seeding from the service's current state means a form opened partway through a run
            // starts with the progress already made.
            progressBar1.Minimum = 0;
            progressBar1.Maximum = statusBarService.Total;
            progressBar1.Value = statusBarService.Value;

            progressBar2.Minimum = 0;
            progressBar2.Maximum = statusBarService.TotalTotal;
            progressBar2.Value = statusBarService.TotalValue;

            #endregion

            this.HeaderLabel.Text = statusBarService.Message;

            // apply theme
            IThemeService themeService = (IThemeService)ServiceManager.Services.GetService(typeof(IThemeService));
            if (themeService != null)
            {
                themeService.ThemeChanged -= ThemeService_ThemeChanged;
            }

            // Runs once at construction; on versions below 11 it leaves the default colors.
            ApplyTheme();
        }

        /// <summary>
        /// Raised by the Cancel button with Cancel already true; the form never reads the flag
        /// back, so acting on it is up to subscribers.
        /// </summary>
        public event System.ComponentModel.CancelEventHandler CancelPressed;

        #region Override Methods

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        #endregion

        #region Layout

        /// <summary>
        /// Builds every control at a fixed position. Every control except the two buttons and the
        /// memory labels routes MouseDown and MouseMove to the drag handlers, so the borderless
        /// form can be dragged from almost anywhere. Each value label starts at the same spot as
        /// its caption and is moved beside it in AnalysisProgressForm_Resize.
        /// </summary>
        private void InitializeComponent()
        {
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.ProgressLabel = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.progressBar1 = new CustomProgressBar();
            this.panel2 = new System.Windows.Forms.Panel();
            this.progressBar2 = new CustomProgressBar();
            this.HeaderLabel = new System.Windows.Forms.Label();
            this.HideButton = new Infragistics.Win.Misc.UltraButton();
            this.CancelBtn = new Infragistics.Win.Misc.UltraButton();
            this.ElapsedTimeLabel = new System.Windows.Forms.Label();
            this.EstimatedTotalTimeLabel = new System.Windows.Forms.Label();
            this.ElapsedTimeInfoLabel = new System.Windows.Forms.Label();
            this.EstimatedTotalTimeInfoLabel = new System.Windows.Forms.Label();
            if (showMemory)
            {
                this.MemoryLabel = new System.Windows.Forms.Label();
                this.MemoryInfoLabel = new System.Windows.Forms.Label();
            }
            this.pictureBox1.SuspendLayout();
            this.HeaderLabel.SuspendLayout();
            this.ProgressLabel.SuspendLayout();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            //
            // pictureBox1
            //
            this.pictureBox1.Location = new System.Drawing.Point(14, 14);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(32, 32);
            this.pictureBox1.TabIndex = 0;
            this.pictureBox1.TabStop = false;
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pictureBox1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.AnalysisProgressForm_MouseDown);
            this.pictureBox1.MouseMove += new System.Windows.Forms.MouseEventHandler(this.AnalysisProgressForm_MouseMove);
            //
            // HeaderLabel
            //
            this.HeaderLabel.Location = new System.Drawing.Point(61, 16);
            this.HeaderLabel.Name = "HeaderLabel";
            this.HeaderLabel.AutoSize = false;
            this.HeaderLabel.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
            this.HeaderLabel.Size = new System.Drawing.Size(374, 15);
            this.HeaderLabel.TabIndex = 1;
            this.HeaderLabel.Text = "";
            this.HeaderLabel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.AnalysisProgressForm_MouseDown);
            this.HeaderLabel.MouseMove += new System.Windows.Forms.MouseEventHandler(this.AnalysisProgressForm_MouseMove);
            //
            // ProgressLabel
            //
            this.ProgressLabel.Location = new System.Drawing.Point(61, 45);
            this.ProgressLabel.Name = "ProgressLabel";
            this.ProgressLabel.Size = new System.Drawing.Size(374, 15);
            this.ProgressLabel.TabIndex = 2;
            this.ProgressLabel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.AnalysisProgressForm_MouseDown);
            this.ProgressLabel.MouseMove += new System.Windows.Forms.MouseEventHandler(this.AnalysisProgressForm_MouseMove);
            //
            // panel1
            //
            this.panel1.Controls.Add(this.progressBar1);
            this.panel1.Location = new System.Drawing.Point(61, 74);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(371, 20);
            this.panel1.TabIndex = 3;
            this.panel1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.AnalysisProgressForm_MouseDown);
            this.panel1.MouseMove += new System.Windows.Forms.MouseEventHandler(this.AnalysisProgressForm_MouseMove);
            //
            // progressBar1
            //
            this.progressBar1.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.progressBar1.Location = new System.Drawing.Point(0, 0);
            this.progressBar1.Maximum = 0;
            this.progressBar1.Minimum = 0;
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(367, 15);
            this.progressBar1.TabIndex = 4;
            this.progressBar1.Value = 0;
            this.progressBar1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.AnalysisProgressForm_MouseDown);
            this.progressBar1.MouseMove += new System.Windows.Forms.MouseEventHandler(this.AnalysisProgressForm_MouseMove);
            //
            // panel2
            //
            this.panel2.Controls.Add(this.progressBar2);
            this.panel2.Location = new System.Drawing.Point(61, 102);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(371, 25);
            this.panel2.TabIndex = 5;
            this.panel2.MouseDown += new System.Windows.Forms.MouseEventHandler(this.AnalysisProgressForm_MouseDown);
            this.panel2.MouseMove += new System.Windows.Forms.MouseEventHandler(this.AnalysisProgressForm_MouseMove);
            //
            // progressBar2
            //
            this.progressBar2.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.progressBar2.Location = new System.Drawing.Point(0, 0);
            this.progressBar2.Maximum = 0;
            this.progressBar2.Minimum = 0;
            this.progressBar2.Name = "progressBar2";
            this.progressBar2.Size = new System.Drawing.Size(367, 15);
            this.progressBar2.TabIndex = 6;
            this.progressBar2.Value = 0;
            this.progressBar2.MouseDown += new System.Windows.Forms.MouseEventHandler(this.AnalysisProgressForm_MouseDown);
            this.progressBar2.MouseMove += new System.Windows.Forms.MouseEventHandler(this.AnalysisProgressForm_MouseMove);
            //
            // ElapsedTimeLabel
            //
            this.ElapsedTimeLabel.AutoSize = true;
            this.ElapsedTimeLabel.Location = new System.Drawing.Point(61, 135);
            this.ElapsedTimeLabel.Name = "ElapsedTimeLabel";
            this.ElapsedTimeLabel.Size = new System.Drawing.Size(150, 21);
            this.ElapsedTimeLabel.TabIndex = 7;
            this.ElapsedTimeLabel.Text = "Elapsed Time: ";
            this.ElapsedTimeLabel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.AnalysisProgressForm_MouseDown);
            this.ElapsedTimeLabel.MouseMove += new System.Windows.Forms.MouseEventHandler(this.AnalysisProgressForm_MouseMove);
            //
            // ElapsedTimeInfoLabel
            //
            this.ElapsedTimeInfoLabel.Location = new System.Drawing.Point(61, 135);
            this.ElapsedTimeInfoLabel.Name = "ElapsedTimeInfoLabel";
            this.ElapsedTimeInfoLabel.AutoSize = true;
            this.ElapsedTimeInfoLabel.Size = new System.Drawing.Size(155, 21);
            this.ElapsedTimeInfoLabel.TabIndex = 7;
            this.ElapsedTimeInfoLabel.Text = "0:00:00";
            this.ElapsedTimeInfoLabel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.AnalysisProgressForm_MouseDown);
            this.ElapsedTimeInfoLabel.MouseMove += new System.Windows.Forms.MouseEventHandler(this.AnalysisProgressForm_MouseMove);
            //
            // EstimatedTotalTimeLabel
            //
            this.EstimatedTotalTimeLabel.AutoSize = true;
            this.EstimatedTotalTimeLabel.Location = new System.Drawing.Point(250, 135);
            this.EstimatedTotalTimeLabel.Name = "EstimatedTotalTimeLabel";
            this.EstimatedTotalTimeLabel.Size = new System.Drawing.Size(150, 21);
            this.EstimatedTotalTimeLabel.TabIndex = 8;
            this.EstimatedTotalTimeLabel.Text = "Estimated Total: ";
            this.EstimatedTotalTimeLabel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.AnalysisProgressForm_MouseDown);
            this.EstimatedTotalTimeLabel.MouseMove += new System.Windows.Forms.MouseEventHandler(this.AnalysisProgressForm_MouseMove);
            //
            // EstimatedTotalTimeInfoLabel
            //
            this.EstimatedTotalTimeInfoLabel.Location = new System.Drawing.Point(250, 135);
            this.EstimatedTotalTimeInfoLabel.Name = "EstimatedTotalTimeLabel";
            this.EstimatedTotalTimeInfoLabel.AutoSize = true;
            this.EstimatedTotalTimeInfoLabel.Size = new System.Drawing.Size(155, 21);
            this.EstimatedTotalTimeInfoLabel.TabIndex = 8;
            this.EstimatedTotalTimeInfoLabel.Text = "0:00:00";
            this.EstimatedTotalTimeInfoLabel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.AnalysisProgressForm_MouseDown);
            this.EstimatedTotalTimeInfoLabel.MouseMove += new System.Windows.Forms.MouseEventHandler(this.AnalysisProgressForm_MouseMove);
            //
            // HideButton
            //
            this.HideButton.Location = new System.Drawing.Point(354, 163);
            this.HideButton.Name = "HideButton";
            this.HideButton.Size = new System.Drawing.Size(74, 25);
            this.HideButton.TabIndex = 14;
            this.HideButton.Text = "&Hide";
            this.HideButton.Click += new System.EventHandler(this.HideButton_Click);
            this.HideButton.Visible = false;
            //
            // CancelBtn
            //
            this.CancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.CancelBtn.Location = new System.Drawing.Point(184, 163);
            this.CancelBtn.Name = "CanelBtn";
            this.CancelBtn.Size = new System.Drawing.Size(74, 25);
            this.CancelBtn.TabIndex = 15;
            this.CancelBtn.Text = "&Cancel";
            this.CancelBtn.Click += new System.EventHandler(this.CancelButton_Click);
            this.CancelBtn.Enabled = false;
            if (showMemory)
            {
                //
                // MemoryLabel
                //
                this.MemoryLabel.AutoSize = true;
                this.MemoryLabel.Location = new System.Drawing.Point(61, 172);
                this.MemoryLabel.Name = "MemoryLabel";
                this.MemoryLabel.Size = new System.Drawing.Size(100, 15);
                this.MemoryLabel.TabIndex = 1;
                this.MemoryLabel.Text = "Memory:";
                //
                // MemoryInfoLabel
                //
                this.MemoryInfoLabel.Location = new System.Drawing.Point(16, 172);
                this.MemoryInfoLabel.Name = "MemoryInfoLabel";
                this.MemoryInfoLabel.AutoSize = true;
                this.MemoryInfoLabel.Size = new System.Drawing.Size(100, 15);
                this.MemoryInfoLabel.TabIndex = 1;
                this.MemoryInfoLabel.Text = "";
            }
            //
            // AnalysisProgressForm
            //
            this.CancelButton = this.CancelBtn;
            this.ClientSize = new System.Drawing.Size(440, 200);
            this.ControlBox = false;
            this.Controls.Add(this.HideButton);
            this.Controls.Add(this.HeaderLabel);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.ProgressLabel);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.CancelBtn);
            this.Controls.Add(this.ElapsedTimeLabel);
            this.Controls.Add(this.EstimatedTotalTimeLabel);
            this.Controls.Add(this.ElapsedTimeInfoLabel);
            this.Controls.Add(this.EstimatedTotalTimeInfoLabel);
            if (showMemory)
            {
                this.Controls.Add(this.MemoryLabel);
                this.Controls.Add(this.MemoryInfoLabel);
            }
            this.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AnalysisProgressForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Closing += new System.ComponentModel.CancelEventHandler(this.FormClosingEventHandler);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.AnalysisProgressForm_MouseDown);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.AnalysisProgressForm_MouseMove);
            this.Resize += new System.EventHandler(this.AnalysisProgressForm_Resize);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.HeaderLabel.ResumeLayout(false);
            this.ProgressLabel.ResumeLayout(false);
            this.pictureBox1.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        #region Private Events

        /// <summary>
        /// Places each value label 5 px past the auto-sized width of its caption; for example, a
        /// caption at Left 61 with Width 75 puts its value at 141. The memory value overlaps its
        /// caption by 2 px. Invalidate makes OnPaint redraw the border around the new client area.
        /// </summary>
        private void AnalysisProgressForm_Resize(object sender, EventArgs e)
        {
            this.ElapsedTimeInfoLabel.Location = new Point(this.ElapsedTimeLabel.Left +
                this.ElapsedTimeLabel.Width + 5, this.ElapsedTimeInfoLabel.Top);
            this.EstimatedTotalTimeInfoLabel.Location = new Point(this.EstimatedTotalTimeLabel.Left +
               this.EstimatedTotalTimeLabel.Width + 5, this.EstimatedTotalTimeInfoLabel.Top);

            if (showMemory) {
                this.MemoryInfoLabel.Location = new Point(this.MemoryLabel.Left + this.MemoryLabel.Width - 2, this.MemoryInfoLabel.Top);
            }

            this.Invalidate();
        }

        /// <summary>
        /// The new delegates compare equal to the ones added in the constructor (same target and
        /// method), so -= really detaches them. GetTotalMemory(true) forces a collection before
        /// measuring. Integer division truncates, so 52,428,800 bytes logs as 50 Mb.
        /// </summary>
        private void FormClosingEventHandler(object sender, System.ComponentModel.CancelEventArgs e)
        {
            statusBarService.StartProgress -= new EventHandler(OnStartProgressHandler);
            statusBarService.Progress -= new EventHandler(OnProgressHandler);
            statusBarService.FinishProgress -= new EventHandler(OnFinishProgressHandler);

            statusBarService.TotalStartProgress -= new EventHandler(TotalStartProgressHandler);
            statusBarService.TotalProgress -= new EventHandler(OnTotalProgressHandler);
            statusBarService.TotalFinishProgress -= new EventHandler(OnTotalFinishProgressHandler);

            long memory = GC.GetTotalMemory(true);
            var time = this.ElapsedTimeInfoLabel.Text;

            UnhandledExceptionManager.LogHandler("Time elapsed: " + time.ToString() +
                                                ", Memory used: " + (memory / (1024 * 1024)).ToString() + " Mb");
        }

        /// <summary>
        /// Hiding keeps the form alive and subscribed, so its controls keep updating while
        /// invisible. The button itself starts hidden.
        /// </summary>
        private void HideButton_Click(object sender, EventArgs e)
        {
            this.isBeingHided = true;
            this.Hide();
        }

        /// <summary>
        /// Does not close the form; the button's DialogResult and the CancelPressed subscribers
        /// decide what happens next.
        /// </summary>
        private void CancelButton_Click(object sender, EventArgs e)
        {
            bool cancel = true;

            if (null != CancelPressed)
                CancelPressed(this, new System.ComponentModel.CancelEventArgs(cancel));
        }

        private void AnalysisProgressForm_MouseDown(object sender, MouseEventArgs e)
        {
            this.left = e.X;
            this.top = e.Y;
        }

        /// <summary>
        /// Moves the form by the cursor's travel since MouseDown; pressed at X=100 and now at
        /// X=110, Left grows by 10.
        /// </summary>
        private void AnalysisProgressForm_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                this.Left = this.Left - (this.left - e.X);
                this.Top = this.Top - (this.top - e.Y);
            }
        }

        /// <summary>
        /// Resets the step bar to zero with the step's new Total. DoEvents pumps pending messages
        /// so the reset and the new header show at once.
        /// </summary>
        private void OnStartProgressHandler(object sender, EventArgs e)
        {
            try
            {
                if (this.IsDisposed)
                    return;

                // Progress events may come from the analysis thread; BeginInvoke queues the handler
                // on the UI thread without blocking the caller, as the owner may be waiting on that
                // thread for the caller to finish.
                if (this.InvokeRequired)
                {
                    this.BeginInvoke(new EventHandler(OnStartProgressHandler), new object[] { sender, e });
                }
                else
                {
                    this.progressBar1.Minimum = 0;
                    this.progressBar1.Maximum = statusBarService.Total;
                    this.progressBar1.Value = 0;

                    this.SetText(this.statusBarService.Message);

                    Application.DoEvents();
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// The sender doubles as the optional detail text: a sender that is not a string becomes
        /// null, and ProgressLabel then keeps its old text.
        /// </summary>
        private void OnProgressHandler(object sender, EventArgs e)
        {
            try
            {
                if (this.IsDisposed)
                    return;

                if (this.InvokeRequired)
                {
                    this.BeginInvoke(new SetTextDelegate(Echo), new object[] { sender as string });
                }
                else
                {
                    Echo(sender as string);
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Updates both bars, the labels and the timings, and runs only on the UI thread. A bar
        /// whose Maximum is still 0 takes it from the service first. Elapsed time is shown as
        /// H:MM:SS from span.Hours, so days are left out: 3725 s shows as "1:02:05".
        /// </summary>
        private void Echo(string echo)
        {
            if (this.progressBar1.Maximum == 0)
                this.progressBar1.Maximum = statusBarService.Total;

            this.progressBar1.Value = statusBarService.Value;

            if (this.progressBar2.Maximum == 0)
                this.progressBar2.Maximum = statusBarService.TotalTotal;

            this.progressBar2.Value = statusBarService.TotalValue;

            SetText(this.statusBarService.Message);

            if (null != echo)
                SetProgressText(echo);

            long diff = DateTime.Now.Ticks - this.ticks;

            TimeSpan span = new TimeSpan(diff);

            String strSeconds = span.Seconds.ToString();
            if (strSeconds.Length == 1)
                strSeconds = "0" + strSeconds;

            SetElapsedTimeText(span.Hours.ToString() + ":" + span.Minutes.ToString().PadLeft(2, '0') + ":" + strSeconds.PadLeft(2, '0'));

            // The estimate needs both counters nonzero, which keeps the fraction below from
            // dividing by zero.
            if (statusBarService.TotalValue != 0)
            {
                if (statusBarService.TotalTotal != 0)
                {
                    long estimated = diff;

                    try
                    {
                        // Elapsed time divided by the fraction done: 60 s with TotalValue 25 of
                        // TotalTotal 100 gives 60 / 0.25 = 240 s, shown as "0:04:00".
                        estimated = (long)((double)diff / ((double)statusBarService.TotalValue / (double)statusBarService.TotalTotal));
                    }
                    catch (Exception) { }

                    span = new TimeSpan(estimated);

                    strSeconds = span.Seconds.ToString();
                    if (strSeconds.Length == 1)
                        strSeconds = "0" + strSeconds;

                    SetEstimatedTotalTimeText(span.Hours.ToString() + ":" + span.Minutes.ToString().PadLeft(2, '0') + ":"
                    + strSeconds.PadLeft(2, '0'));

                    if (showMemory)
                    {
                        // Passing false measures without forcing a collection. Memory is refreshed
                        // only when an estimate is computed.
                        long memory = GC.GetTotalMemory(false);
                        MemoryInfoLabel.Text = (memory / (1024 * 1024)).ToString() + " Mb";
                    }
                }
            }
        }

        /// <summary>
        /// Fills the step bar to its Maximum whatever Value the service last reported.
        /// </summary>
        private void OnFinishProgressHandler(Object sender, EventArgs e)
        {
            try
            {
                if (this.IsDisposed)
                    return;

                if (this.InvokeRequired)
                {
                    this.BeginInvoke(new EventHandler(OnFinishProgressHandler), new object[] { sender, e });
                }
                else
                {
                    this.progressBar1.Minimum = 0;
                    this.progressBar1.Value = this.progressBar1.Maximum;
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Resets the overall bar and restarts the clock that Echo measures elapsed and estimated
        /// time from.
        /// </summary>
        private void TotalStartProgressHandler(Object sender, EventArgs e)
        {
            try
            {
                if (this.IsDisposed)
                    return;

                if (this.InvokeRequired)
                {
                    this.BeginInvoke(new EventHandler(TotalStartProgressHandler), new object[] { sender, e });
                }
                else
                {
                    this.progressBar2.Minimum = 0;
                    this.progressBar2.Maximum = statusBarService.TotalTotal;
                    this.progressBar2.Value = 0;

                    this.SetText(this.statusBarService.Message);

                    this.ticks = System.DateTime.Now.Ticks;
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Updates only the overall bar and the header; the time labels change only through Echo.
        /// </summary>
        private void OnTotalProgressHandler(Object sender, EventArgs e)
        {
            try
            {
                if (this.IsDisposed)
                    return;

                if (this.InvokeRequired)
                {
                    this.BeginInvoke(new EventHandler(OnTotalProgressHandler), new object[] { sender, e });
                }
                else
                {
                    if (this.progressBar2.Maximum == 0)
                        this.progressBar2.Maximum = statusBarService.TotalTotal;

                    this.progressBar2.Value = statusBarService.TotalValue;

                    SetText(this.statusBarService.Message);
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Fills the overall bar. While the thread service reports Caching, the form stays open for
        /// the next run. Otherwise Close raises FormClosingEventHandler, which unsubscribes and
        /// logs.
        /// </summary>
        private void OnTotalFinishProgressHandler(Object sender, EventArgs e)
        {
            try
            {
                if (this.IsDisposed)
                    return;

                if (this.InvokeRequired)
                {
                    this.BeginInvoke(new EventHandler(OnTotalFinishProgressHandler), new object[] { sender, e });
                }
                else
                {
                    this.progressBar2.Minimum = 0;
                    this.progressBar2.Value = this.progressBar2.Maximum;

                    IThreadService threadService = (IThreadService)ServiceManager.Services.GetService(typeof(IThreadService));

                    // The thread service must be registered; a null result throws here, and the
                    // catch below swallows it, leaving the form open.
                    if (!threadService.Caching)
                    {
                        this.DialogResult = System.Windows.Forms.DialogResult.OK;
                        this.Close();
                    }
                }
            }
            catch (Exception) { }
        }

        #endregion

        #region Set Text

        /// <summary>
        /// These setters touch controls directly, so they are called only from the UI-thread
        /// branches of the handlers.
        /// </summary>
        private void SetText(string text)
        {
            this.HeaderLabel.Text = text;
        }

        private void SetProgressText(string text)
        {
            this.ProgressLabel.Text = text;
        }

        private void SetElapsedTimeText(string text)
        {
            this.ElapsedTimeInfoLabel.Text = text;
        }

        private void SetEstimatedTotalTimeText(string text)
        {
            this.EstimatedTotalTimeInfoLabel.Text = text;
        }

        #endregion

        private void ThemeService_ThemeChanged(object sender, EventArgs e)
        {
            ApplyTheme();
        }

        /// <summary>
        /// Applies only when Constants.VersionAsInt is at least 11. In that case the theme service
        /// must be registered, or the first color call throws.
        /// </summary>
        private void ApplyTheme()
        {
            if (Constants.VersionAsInt >= 11)
            {
                IThemeService themeService = (IThemeService)ServiceManager.Services.GetService(typeof(IThemeService));

                this.ForeColor = themeService.GetPlainTextForeColor();
                this.BackColor = themeService.GetPlainTextBackColor();

                this.HideButton.UseOsThemes = Infragistics.Win.DefaultableBoolean.False;
                this.HideButton.Appearance.ForeColor = themeService.GetPlainTextForeColor();
                this.HideButton.Appearance.BackColor = themeService.GetButtonFaceColor();
                this.HideButton.Appearance.BorderColor = themeService.GetButtonShadowColor();
                this.HideButton.ButtonStyle = Infragistics.Win.UIElementButtonStyle.Button3D;

                this.CancelBtn.UseOsThemes = Infragistics.Win.DefaultableBoolean.False;
                this.CancelBtn.Appearance.ForeColor = themeService.GetPlainTextForeColor();
                this.CancelBtn.Appearance.BackColor = themeService.GetButtonFaceColor();
                this.CancelBtn.Appearance.BorderColor = themeService.GetButtonShadowColor();
                this.CancelBtn.ButtonStyle = Infragistics.Win.UIElementButtonStyle.Borderless;

                borderColor = System.Drawing.Color.FromArgb(0, 122, 204);
            }
        }

        #region Protected Events

        /// <summary>
        /// The form has no border style, so this frame around the client area is its only visible
        /// edge.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            ControlPaint.DrawBorder(e.Graphics, ClientRectangle, borderColor, ButtonBorderStyle.Solid);
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Stays true after the first Hide even if the form is shown again.
        /// </summary>
        public bool IsHided
        {
            get { return this.isBeingHided; }
        }

        /// <summary>
        /// Reads false once the button is gone. Setting the value pumps pending messages so the
        /// button's new state is drawn before the setter returns.
        /// </summary>
        public bool EnableCancel
        {
            get
            {
                if (this.CancelBtn != null)
                    return this.CancelBtn.Enabled;
                else
                    return false;
            }
            set
            {
                if (this.CancelBtn != null)
                {
                    this.CancelBtn.Enabled = value;

                    Application.DoEvents();
                }
            }
        }

        /// <summary>
        /// Write-only; toggles just the visibility of the memory labels, while Echo keeps updating
        /// their text either way.
        /// </summary>
        public bool ShowMemory
        {
            set
            {
                this.MemoryLabel.Visible = this.MemoryInfoLabel.Visible = value;
            }
        }

        #endregion
    }
}
