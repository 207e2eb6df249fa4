using System;
using System.Drawing;
using System.Windows.Forms;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;

namespace TalreLio.GhostDoc.Gui
{
    /// <summary>
    ///     Borderless dialog that shows the progress of an analysis run.
    /// </summary>
    public sealed class AnalysisProgressForm : Form
    {
        private Label progress2InfoLabel;
        private Label progress1InfoLabel;
        private Infragistics.Win.Misc.UltraButton hideBtn;
        private Infragistics.Win.Misc.UltraButton cancelBtn;
        private PictureBox pictureBox1;
        private Panel pnlProgress1;
        private Panel pnlProgress2;
        private CustomProgressBar progressBar1;
        private CustomProgressBar progressBar2;
        private Label elapsedTimeLabel;
        private Label estimatedTotalTimeLabel;
        private Label elapsedTimeInfoLabel;
        private Label estimatedTotalTimeInfoLabel;
        private Label memoryLabel;
        private Label memoryInfoLabel;
        private bool showMemoryControls;
        private IStatusBarService statusBarService;
        private long startTick;
        private bool isHided;
        private int lastXPos;
        private int lastYPos;
        private Color rectColor = SystemColors.ControlDark;

        /// <summary>
        ///     Triggered when the user pressed the Cancel button.
        /// </summary>
        public event System.ComponentModel.CancelEventHandler CancelPressed;

        /// <summary>
        ///     Initializes a new instance of the <see cref="AnalysisProgressForm" /> class using the specified icon for the form.
        /// </summary>
        /// <param name="appIco">The icon image for the form.</param>
        public AnalysisProgressForm(Icon appIco)
        {
            showMemoryControls = true;
            statusBarService = (IStatusBarService)ServiceManager.Services.GetService(typeof(IStatusBarService));

            InitializeComponent();

            // The icon is shown as a bitmap, scaled by Zoom into the 32 by 32 picture box.
            pictureBox1.Image = appIco.ToBitmap();

            // register
            statusBarService.StartProgress += statusBarService_StartProgress;
            statusBarService.Progress += statusBarService_Progress;
            statusBarService.FinishProgress += statusBarService_FinishProgress;

            statusBarService.TotalStartProgress += statusBarService_TotalStartProgress;
            statusBarService.TotalProgress += statusBarService_TotalProgress;
            statusBarService.TotalFinishProgress += statusBarService_TotalFinishProgress;

            // Starts from the service's current state, so a form opened mid-run shows the progress
            // already made.
            progressBar1.Minimum = 0;
            progressBar1.Maximum = statusBarService.Total;
            progressBar1.Value = statusBarService.Value;

            progressBar2.Minimum = 0;
            progressBar2.Maximum = statusBarService.TotalTotal;
            progressBar2.Value = statusBarService.TotalValue;

            // Shows the service's current message, so a form opened mid-run starts with the step
            // already under way.
            SetProgressLabelText(statusBarService.Message);

            var themeService = (IThemeService)ServiceManager.Services.GetService(typeof(IThemeService));

            if(themeService != null)
            {
                themeService.ThemeChanged -= themeService_ThemeChanged;
            }

            ApplySkinning();
        }

        /// <summary>
        ///     Whether the user has hidden the form.
        /// </summary>
        public bool IsHided
        {
            get { return isHided; }
        }

        /// <summary>
        ///     Gets or sets a value indicating whether the cancel button is enabled or not.
        /// </summary>
        /// <value>
        ///     <c>true</c> if enabled otherwise <c>false</c>.
        /// </value>
        public bool EnableCancel
        {
            get
            {
                if(cancelBtn != null)
                {
                    return cancelBtn.Enabled;
                }

                // Reports false before InitializeComponent has created the button.
                return false;
            }

            set
            {
                if(cancelBtn != null)
                {
                    cancelBtn.Enabled = value;

                    // Pumps messages so the button's new state is painted at once when the UI
                    // thread is otherwise busy with the analysis.
                    Application.DoEvents();
                }
            }
        }

        /// <summary>
        ///     Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        /// <summary>
        ///     Required method for Designer support - do not modify
        ///     the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            pictureBox1 = new PictureBox();
            progress1InfoLabel = new Label();
            pnlProgress1 = new Panel();
            progressBar1 = new CustomProgressBar();
            pnlProgress2 = new Panel();
            progressBar2 = new CustomProgressBar();
            progress2InfoLabel = new Label();
            elapsedTimeLabel = new Label();
            elapsedTimeInfoLabel = new Label();
            estimatedTotalTimeLabel = new Label();
            estimatedTotalTimeInfoLabel = new Label();
            hideBtn = new Infragistics.Win.Misc.UltraButton();
            cancelBtn = new Infragistics.Win.Misc.UltraButton();

            if(showMemoryControls)
            {
                memoryLabel = new Label();
                memoryInfoLabel = new Label();
            }

            pictureBox1.SuspendLayout();
            progress1InfoLabel.SuspendLayout();
            progress2InfoLabel.SuspendLayout();
            pnlProgress1.SuspendLayout();
            pnlProgress2.SuspendLayout();
            SuspendLayout();

            // 
            // pictureBox1
            // 
            pictureBox1.Location = new Point(14, 14);
            pictureBox1.Name = "pictureBox1";
            pictureBox1.Size = new Size(32, 32);
            pictureBox1.TabIndex = 0;
            pictureBox1.TabStop = false;
            pictureBox1.SizeMode = PictureBoxSizeMode.Zoom;

            pictureBox1.MouseDown += OnMouseDown;
            pictureBox1.MouseMove += OnMouseMove;

            // 
            // progress1InfoLabel
            // 
            progress1InfoLabel.Location = new Point(61, 16);
            progress1InfoLabel.Name = "HeaderLabel";
            progress1InfoLabel.AutoSize = false;
            progress1InfoLabel.Font = new Font("Tahoma", 8.25F, FontStyle.Bold);

            progress1InfoLabel.Size = new Size(374, 15);
            progress1InfoLabel.TabIndex = 1;
            progress1InfoLabel.Text = "";

            progress1InfoLabel.MouseDown += OnMouseDown;
            progress1InfoLabel.MouseMove += OnMouseMove;

            // 
            // progress2InfoLabel
            // 
            progress2InfoLabel.Location = new Point(61, 45);
            progress2InfoLabel.Name = "ProgressLabel";
            progress2InfoLabel.Size = new Size(374, 15);
            progress2InfoLabel.TabIndex = 2;

            progress2InfoLabel.MouseDown += OnMouseDown;
            progress2InfoLabel.MouseMove += OnMouseMove;

            // 
            // pnlProgress1
            // 
            pnlProgress1.Controls.Add(progressBar1);
            pnlProgress1.Location = new Point(61, 74);
            pnlProgress1.Name = "panel1";
            pnlProgress1.Size = new Size(371, 20);
            pnlProgress1.TabIndex = 3;

            pnlProgress1.MouseDown += OnMouseDown;
            pnlProgress1.MouseMove += OnMouseMove;

            // 
            // progressBar1
            // 
            progressBar1.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            progressBar1.Location = new Point(0, 0);
            progressBar1.Maximum = 0;
            progressBar1.Minimum = 0;
            progressBar1.Name = "progressBar1";

            progressBar1.Size = new Size(367, 15);
            progressBar1.TabIndex = 4;
            progressBar1.Value = 0;

            progressBar1.MouseDown += OnMouseDown;
            progressBar1.MouseMove += OnMouseMove;

            // 
            // pnlProgress2
            // 
            pnlProgress2.Controls.Add(progressBar2);
            pnlProgress2.Location = new Point(61, 102);
            pnlProgress2.Name = "panel2";
            pnlProgress2.Size = new Size(371, 25);
            pnlProgress2.TabIndex = 5;

            pnlProgress2.MouseDown += OnMouseDown;
            pnlProgress2.MouseMove += OnMouseMove;

            // 
            // progressBar2
            // 
            progressBar2.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            progressBar2.Location = new Point(0, 0);
            progressBar2.Maximum = 0;
            progressBar2.Minimum = 0;
            progressBar2.Name = "progressBar2";

            progressBar2.Size = new Size(367, 15);
            progressBar2.TabIndex = 6;
            progressBar2.Value = 0;

            progressBar2.MouseDown += OnMouseDown;
            progressBar2.MouseMove += OnMouseMove;

            // 
            // elapsedTimeLabel
            // 
            elapsedTimeLabel.AutoSize = true;

            elapsedTimeLabel.Location = new Point(61, 135);
            elapsedTimeLabel.Name = "ElapsedTimeLabel";
            elapsedTimeLabel.Size = new Size(150, 21);
            elapsedTimeLabel.TabIndex = 7;
            elapsedTimeLabel.Text = "Elapsed Time: ";

            elapsedTimeLabel.MouseDown += OnMouseDown;
            elapsedTimeLabel.MouseMove += OnMouseMove;

            // 
            // elapsedTimeInfoLabel
            // 
            elapsedTimeInfoLabel.Location = new Point(61, 135);
            elapsedTimeInfoLabel.Name = "ElapsedTimeInfoLabel";
            elapsedTimeInfoLabel.AutoSize = true;
            elapsedTimeInfoLabel.Size = new Size(155, 21);
            elapsedTimeInfoLabel.TabIndex = 7;
            elapsedTimeInfoLabel.Text = "0:00:00";

            elapsedTimeInfoLabel.MouseDown += OnMouseDown;
            elapsedTimeInfoLabel.MouseMove += OnMouseMove;

            // 
            // estimatedTotalTimeLabel
            // 
            estimatedTotalTimeLabel.AutoSize = true;

            estimatedTotalTimeLabel.Location = new Point(250, 135);
            estimatedTotalTimeLabel.Name = "EstimatedTotalTimeLabel";
            estimatedTotalTimeLabel.Size = new Size(150, 21);
            estimatedTotalTimeLabel.TabIndex = 8;
            estimatedTotalTimeLabel.Text = "Estimated Total: ";

            estimatedTotalTimeLabel.MouseDown += OnMouseDown;
            estimatedTotalTimeLabel.MouseMove += OnMouseMove;

            // 
            // estimatedTotalTimeInfoLabel
            // 
            estimatedTotalTimeInfoLabel.Location = new Point(250, 135);
            estimatedTotalTimeInfoLabel.Name = "EstimatedTotalTimeLabel";
            estimatedTotalTimeInfoLabel.AutoSize = true;
            estimatedTotalTimeInfoLabel.Size = new Size(155, 21);
            estimatedTotalTimeInfoLabel.TabIndex = 8;
            estimatedTotalTimeInfoLabel.Text = "0:00:00";
            estimatedTotalTimeInfoLabel.MouseDown += OnMouseDown;
            estimatedTotalTimeInfoLabel.MouseMove += OnMouseMove;

            // 
            // hideBtn
            // 
            hideBtn.Location = new Point(354, 163);
            hideBtn.Name = "HideButton";
            hideBtn.Size = new Size(74, 25);
            hideBtn.TabIndex = 14;
            hideBtn.Text = "&Hide";
            hideBtn.Click += hideBtn_Click;

            hideBtn.Visible = false;

            // 
            // cancelBtn
            // 
            cancelBtn.DialogResult = DialogResult.Cancel;
            cancelBtn.Location = new Point(184, 163);
            cancelBtn.Name = "CanelBtn";
            cancelBtn.Size = new Size(74, 25);
            cancelBtn.TabIndex = 15;
            cancelBtn.Text = "&Cancel";
            cancelBtn.Click += cancelBtn_Click;

            cancelBtn.Enabled = false;

            // 
            // memoryLabel
            // 
            if(showMemoryControls)
            {
                memoryLabel.AutoSize = true;

                memoryLabel.Location = new Point(61, 172);
                memoryLabel.Name = "MemoryLabel";
                memoryLabel.Size = new Size(100, 15);
                memoryLabel.TabIndex = 1;
                memoryLabel.Text = "Memory:";

                // 
                // memoryInfoLabel
                // 
                memoryInfoLabel.Location = new Point(16, 172);
                memoryInfoLabel.Name = "MemoryInfoLabel";
                memoryInfoLabel.AutoSize = true;
                memoryInfoLabel.Size = new Size(100, 15);
                memoryInfoLabel.TabIndex = 1;
                memoryInfoLabel.Text = "";
            }

            // 
            // AnalysisProgressForm
            // 
            AcceptButton = cancelBtn;

            ClientSize = new Size(440, 200);
            ControlBox = false;
            FormBorderStyle = FormBorderStyle.None;
            Font = new Font("Tahoma", 8.25F);

            AutoScaleMode = AutoScaleMode.Font;
            AutoScaleDimensions = new SizeF(6F, 13F);
            MaximizeBox = false;
            MinimizeBox = false;

            Name = "AnalysisProgressForm";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;

            Closing += AnalysisProgressForm_Closing;
            MouseDown += OnMouseDown;
            MouseMove += OnMouseMove;
            Load += AnalysisDialogForm_Load;

            Controls.Add(hideBtn);
            Controls.Add(progress1InfoLabel);
            Controls.Add(pnlProgress1);
            Controls.Add(pnlProgress2);
            Controls.Add(progress2InfoLabel);
            Controls.Add(pictureBox1);
            Controls.Add(cancelBtn);
            Controls.Add(elapsedTimeLabel);
            Controls.Add(estimatedTotalTimeLabel);
            Controls.Add(elapsedTimeInfoLabel);
            Controls.Add(estimatedTotalTimeInfoLabel);

            if(showMemoryControls)
            {
                Controls.Add(memoryLabel);
                Controls.Add(memoryInfoLabel);
            }

            progress1InfoLabel.ResumeLayout(false);
            progress2InfoLabel.ResumeLayout(false);
            pictureBox1.ResumeLayout(false);
            pnlProgress1.ResumeLayout(false);
            pnlProgress2.ResumeLayout(false);
            ResumeLayout(false);
        }

        /// <summary>
        ///     Draws a border around the client area of the dialog.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            // draw the border on the client area
            ControlPaint.DrawBorder(e.Graphics, ClientRectangle, rectColor, ButtonBorderStyle.Solid);
        }

        /// <summary>
        ///     Places the time and memory values right after their captions when the dialog loads.
        /// </summary>
        private void AnalysisDialogForm_Load(object sender, EventArgs e)
        {
            // Runs on Load so the AutoSize captions have already measured their text. Each value
            // label then sits 5 pixels right of its caption's real width, wherever the font or
            // scaling puts it.
            elapsedTimeInfoLabel.Location = new Point(elapsedTimeLabel.Left + elapsedTimeLabel.Width + 5, elapsedTimeInfoLabel.Top);
            estimatedTotalTimeInfoLabel.Location = new Point(estimatedTotalTimeLabel.Left + estimatedTotalTimeLabel.Width + 5, estimatedTotalTimeInfoLabel.Top);

            if(showMemoryControls)
            {
                // The memory value overlaps its caption by 2 pixels instead of leaving a gap,
                // unlike the time values above.
                memoryInfoLabel.Location = new Point(memoryLabel.Left + memoryLabel.Width - 2, memoryInfoLabel.Top);
            }

            Refresh();
        }

        /// <summary>
        ///     Stops listening to the status bar service and logs the elapsed time and memory usage when the dialog is closing.
        /// </summary>
        private void AnalysisProgressForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // cleanup
            statusBarService.StartProgress -= statusBarService_StartProgress;
            statusBarService.Progress -= statusBarService_Progress;
            statusBarService.FinishProgress -= statusBarService_FinishProgress;

            statusBarService.TotalStartProgress -= statusBarService_TotalStartProgress;
            statusBarService.TotalProgress -= statusBarService_TotalProgress;
            statusBarService.TotalFinishProgress -= statusBarService_TotalFinishProgress;

            // Passing true forces a collection first, so the logged figure reflects live objects
            // rather than uncollected garbage.
            var memory = GC.GetTotalMemory(true);
            // The logged time is the text last shown in the label, so it is only as current as the
            // last progress update.
            string elapsed = elapsedTimeInfoLabel.Text;
            // Divides by 1048576 (one MiB) with integer division. For example, 1.9 MiB logs as "1
            // Mb".
            var message = "Time elapsed: " + elapsed.Trim() + ", Memory used: " + (memory / 1048576L) + " Mb";

            UnhandledExceptionManager.LogHandler(message);
        }

        /// <summary>
        ///     Event which handles clicking the hide button on the dialog.
        /// </summary>
        private void hideBtn_Click(object sender, EventArgs e)
        {
            // Lets the caller tell whether the dialog was hidden by the user rather than closed.
            isHided = true;

            Hide();
        }

        /// <summary>
        ///     Event which handles clicking the cancel button on the dialog.
        /// </summary>
        private void cancelBtn_Click(object sender, EventArgs e)
        {
            bool cancel = true;

            if(CancelPressed != null)
            {
                // The handler receives Cancel already set to true.
                CancelPressed(this, new System.ComponentModel.CancelEventArgs(cancel));
            }
        }

        /// <summary>
        ///     OnMouseDown and OnMouseMove events handle the MouseDown and MouseMove events of the window
        ///     that's used to change the position of the window.
        /// </summary>
        private void OnMouseDown(object sender, MouseEventArgs e)
        {
            // Records the press point in the coordinates of the control that was clicked. Every
            // child control is wired to these handlers, so the whole window can be dragged from
            // any of them.
            lastXPos = e.X;
            lastYPos = e.Y;
        }

        /// <summary>
        ///     OnMouseDown and OnMouseMove events handle the MouseDown and MouseMove events of the window
        ///     that's used to change the position of the window.
        /// </summary>
        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            if(e.Button == MouseButtons.Left)
            {
                // Moves the form by the distance between the press point and the current point.
                // The control moves with the form, so the press point stays under the cursor. For
                // example, pressing at x=10 and moving to x=15 shifts the form 5 pixels right.
                Left = Left - (lastXPos - e.X);
                Top = Top - (lastYPos - e.Y);
            }
        }

        /// <summary>
        ///     statusBarService_StartProgress handles the event raised every time a new progress starts.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
        private void statusBarService_StartProgress(object sender, EventArgs e)
        {
            try
            {
                // Events can still arrive after the form is closed. Invoking on a disposed form
                // throws, so the handler returns first.
                if(IsDisposed)
                {
                    return;
                }

                if(InvokeRequired)
                {
                    // Re-runs this handler on the UI thread with the same arguments. Invoke blocks
                    // the raising thread until the controls are updated.
                    Invoke(new EventHandler(statusBarService_StartProgress), new[] { sender, e });
                }

                else
                {
                    // set the values for the progress bar
                    progressBar1.Minimum = 0;
                    progressBar1.Maximum = statusBarService.Total;
                    // A new step restarts the step bar at zero with that step's own range.
                    progressBar1.Value = 0;

                    // set progress label text
                    SetProgressLabelText(statusBarService.Message);

                    // call Application.DoEvents so the progressbar gets updated
                    Application.DoEvents();
                }
            }

            catch(Exception)
            {
            }
        }

        /// <summary>
        ///     statusBarService_Progress function is throwing an event every time an
        ///     operation is performed. This function handles that event.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
        private void statusBarService_Progress(object sender, EventArgs e)
        {
            try
            {
                if(IsDisposed)
                {
                    return;
                }

                if(InvokeRequired)
                {
                    // The service passes the secondary text as the sender. If the sender is not a
                    // string, null is passed and UpdateProgress leaves the secondary label
                    // unchanged.
                    Invoke(new SetTextDelegate(UpdateProgress), new object[] { sender as string });
                }

                else
                {
                    UpdateProgress(sender as string);
                }
            }

            catch(Exception)
            {
            }
        }

        /// <summary>
        ///     The update for the progress bar and elapsed/estimated time labels is done in this function.
        /// </summary>
        /// <param name="text">The text for the secondary progress label, or <c>null</c>.</param>
        private void UpdateProgress(string text)
        {
            // A maximum of 0 means no range has been taken from the service yet. The maximum is
            // read here only in that case, so a range set by StartProgress is not overwritten on
            // every step.
            if(progressBar1.Maximum == 0)
            {
                progressBar1.Maximum = statusBarService.Total;
            }

            progressBar1.Value = statusBarService.Value;

            if(progressBar2.Maximum == 0)
            {
                progressBar2.Maximum = statusBarService.TotalTotal;
            }

            progressBar2.Value = statusBarService.TotalValue;

            // set progress label text
            SetProgressLabelText(statusBarService.Message);

            if(text != null)
            {
                SetProgress2LabelText(text);
            }

            // startTick is set by TotalStartProgress. DateTime ticks are 100 ns, so the clock
            // measures from the start of the overall run, not the current step.
            var elapsed = DateTime.Now.Ticks - startTick;

            var timeSpan = new TimeSpan(elapsed);

            var ss = timeSpan.Seconds;
            var strSeconds = ss.ToString();

            if(strSeconds.Length == 1)
            {
                strSeconds = "0" + strSeconds;
            }

            // Formats as H:MM:SS. For example, 3725 s gives "1:02:05". Only the Hours component is
            // printed before the minutes.
            SetElapsedTimeInfoText(timeSpan.Hours + ":" + timeSpan.Minutes.ToString().PadLeft(2, '0') + ":" + strSeconds.PadLeft(2, '0'));

            // Both values must be non-zero for the fraction to mean anything. Until the first
            // overall step is reported, the estimate and memory labels keep their previous text.
            if(statusBarService.TotalValue != 0 && statusBarService.TotalTotal != 0)
            {
                // Starts at the elapsed time, so if the division throws, the estimate shown equals
                // the time elapsed so far.
                var estTotal = elapsed;

                try
                {
                    // StatusBarService has two progress values: Value/Total, TotalValue/TotalTotal
                    var val = statusBarService.TotalValue * 1.0;
                    var tot = statusBarService.TotalTotal * 1.0;

                    // The total time is the elapsed time divided by the fraction done. For
                    // example, 120 s elapsed with 30 of 120 items done gives 0.25, so the estimate
                    // is 480 s, shown as "0:08:00". The doubles keep 30/120 from becoming integer
                    // 0.
                    estTotal = (long)(elapsed / (val / tot));
                }

                catch(Exception)
                {
                }

                timeSpan = new TimeSpan(estTotal);

                ss = timeSpan.Seconds;
                strSeconds = ss.ToString();

                if(strSeconds.Length == 1)
                {
                    strSeconds = "0" + strSeconds;
                }

                SetEstimatedTotalTimeInfoText(timeSpan.Hours + ":" + timeSpan.Minutes.ToString().PadLeft(2, '0') + ":" + strSeconds.PadLeft(2, '0'));

                // set memory used
                if(showMemoryControls)
                {
                    // Passing false here avoids forcing a collection on every progress step. The
                    // value may therefore include garbage not yet collected.
                    var memory = GC.GetTotalMemory(false);
                    memoryInfoLabel.Text = (memory / 1048576L) + " Mb";
                }
            }
        }

        /// <summary>
        ///     statusBarService_FinishProgress function is throwing an event every time a progress operation is
        ///     finished. This function handles that event.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
        private void statusBarService_FinishProgress(object sender, EventArgs e)
        {
            try
            {
                if(IsDisposed)
                {
                    return;
                }

                if(InvokeRequired)
                {
                    Invoke(new EventHandler(statusBarService_FinishProgress), new[] { sender, e });
                }

                else
                {
                    // update progress
                    progressBar1.Minimum = 0;
                    // Fills the step bar completely when the step finishes, whatever value was
                    // last reported.
                    progressBar1.Value = progressBar1.Maximum;
                }
            }

            catch(Exception)
            {
            }
        }

        /// <summary>
        ///     statusBarService_TotalStartProgress function is throwing an event every time a new progress starts. This
        ///     function
        ///     is about the same as statusBarService_Progress.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
        private void statusBarService_TotalStartProgress(object sender, EventArgs e)
        {
            try
            {
                if(IsDisposed)
                {
                    return;
                }

                if(InvokeRequired)
                {
                    Invoke(new EventHandler(statusBarService_TotalStartProgress), new[] { sender, e });
                }

                else
                {
                    // update progress
                    progressBar2.Minimum = 0;
                    progressBar2.Maximum = statusBarService.TotalTotal;
                    // A new overall run resets the overall bar and restarts the elapsed-time
                    // clock.
                    progressBar2.Value = 0;

                    // set progress label text
                    SetProgressLabelText(statusBarService.Message);

                    // stopwatch - get tick when progress starts
                    startTick = DateTime.Now.Ticks;
                }
            }

            catch(Exception)
            {
            }
        }

        /// <summary>
        ///     statusBarService_TotalProgress function is throwing an event every time an operation is performed. This function
        ///     handles that event.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
        private void statusBarService_TotalProgress(object sender, EventArgs e)
        {
            try
            {
                if(IsDisposed)
                {
                    return;
                }

                if(InvokeRequired)
                {
                    Invoke(new EventHandler(statusBarService_TotalProgress), new[] { sender, e });
                }

                else
                {
                    // update progress
                    if(progressBar2.Maximum == 0)
                    {
                        progressBar2.Maximum = statusBarService.TotalTotal;
                    }

                    progressBar2.Value = statusBarService.TotalValue;

                    // set progress label text
                    SetProgressLabelText(statusBarService.Message);
                }
            }

            catch(Exception)
            {
            }
        }

        /// <summary>
        ///     statusBarService_TotalFinishProgress function is throwing an event every time a progress operation is
        ///     finished. This function handles that event.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
        private void statusBarService_TotalFinishProgress(object sender, EventArgs e)
        {
            try
            {
                if(IsDisposed)
                {
                    return;
                }

                if(InvokeRequired)
                {
                    Invoke(new EventHandler(statusBarService_TotalFinishProgress), new[] { sender, e });
                }

                else
                {
                    // update progress
                    progressBar2.Minimum = 0;
                    // Fills the overall bar completely when the run finishes, whatever value was
                    // last reported.
                    progressBar2.Value = progressBar2.Maximum;

                    // hide the form the moment progressbar completes
                    var sv = (IThreadService)ServiceManager.Services.GetService(typeof(IThreadService));

                    // While the thread service reports Caching, the form stays open after the
                    // overall bar fills. Otherwise it closes with OK.
                    if(!sv.Caching)
                    {
                        // stop listening
                        DialogResult = DialogResult.OK;
                        // Closing raises AnalysisProgressForm_Closing, which removes these
                        // handlers and logs the run.
                        Close();
                    }
                }
            }

            catch(Exception)
            {
            }
        }

        /// <summary>
        ///     Set progress label text.
        /// </summary>
        /// <param name="text">Text to set.</param>
        private void SetProgressLabelText(string text)
        {
            progress1InfoLabel.Text = text;
        }

        /// <summary>
        ///     Set secondary progress label text.
        /// </summary>
        /// <param name="text">Text to set.</param>
        private void SetProgress2LabelText(string text)
        {
            progress2InfoLabel.Text = text;
        }

        private void SetElapsedTimeInfoText(string value)
        {
            elapsedTimeInfoLabel.Text = value;
        }

        private void SetEstimatedTotalTimeInfoText(string value)
        {
            estimatedTotalTimeInfoLabel.Text = value;
        }

        private void themeService_ThemeChanged(object sender, EventArgs e)
        {
            ApplySkinning();
        }

        private void ApplySkinning()
        {
            // Theme colours are applied only for these host version strings. In every other case
            // the form keeps the system colours and the default border colour.
            if(Constants.Version == "11.0" || Constants.Version == "12.0" || Constants.Version == "14.0" || Constants.Version == "15.0")
            {
                var themeService = (IThemeService)ServiceManager.Services.GetService(typeof(IThemeService));

                //skin form
                ForeColor = themeService.GetPlainTextForeColor();
                // Form colours are set before the buttons. The buttons turn off app styling so
                // their own appearance values take effect over the application style.
                BackColor = themeService.GetPlainTextBackColor();

                //skin hide button
                hideBtn.UseAppStyling = false;
                hideBtn.Appearance.ForeColor = themeService.GetPlainTextForeColor();
                hideBtn.ButtonStyle = (Infragistics.Win.UIElementButtonStyle)2;
                hideBtn.Appearance.BackColor = themeService.GetButtonFaceColor();
                hideBtn.Appearance.BackColor2 = themeService.GetButtonShadowColor();

                //skin cancel button
                cancelBtn.UseAppStyling = false;
                cancelBtn.Appearance.ForeColor = themeService.GetPlainTextForeColor();
                cancelBtn.Appearance.BackColor = themeService.GetButtonFaceColor();
                cancelBtn.Appearance.BackColor2 = themeService.GetButtonShadowColor();
                cancelBtn.ButtonStyle = (Infragistics.Win.UIElementButtonStyle)3;

                // change border color
                rectColor = Color.FromArgb(0, 122, 204);
            }
        }

        private delegate void SetTextDelegate(string text);

        private delegate void SetValueDelegate(string value);
    }
}
