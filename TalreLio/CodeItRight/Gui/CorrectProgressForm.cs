/*
 * Shows the progress of a long correction run in a small dialog that follows the events of the
 * shared IStatusBarService. The constructor subscribes to StartProgress, Progress and
 * FinishProgress and copies the service's current Total, Value and Message, and OnClosing removes
 * the same handlers. Each handler first moves itself onto the UI thread, then reads the service's
 * state to update the bar, the header and the elapsed and estimated times. The dialog can be
 * dragged by its background, icon, labels or bar, and Cancel asks for confirmation before setting
 * DialogResult to Cancel, which WasCancelled reports.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;

namespace TalreLio.CodeItRight.Gui
{
	/// <summary>
	/// Diese Klasse realisiert ein Popup-Fenster, welches die
	/// aktuelle Aktion beim Ausführen einer Anwendung anzeigt.
	/// </summary>
    public sealed partial class CorrectProgressForm : Form
	{
        private const string AreYouSureStopProcess = "Are you sure want to stop the correction process?";

        private string text;
        private IStatusBarService statusBarService;

        /// <summary>
        /// Tick count of the moment timing starts; OnProgress subtracts it from the current ticks
        /// to get the elapsed time.
        /// </summary>
        private long startTicks;

        /// <summary>
        /// Mouse position saved on button press, in the coordinates of the control that was
        /// pressed, so OnMouseMove can move the form by the offset from it.
        /// </summary>
        private int startX;
        private int startY;
        
        public CorrectProgressForm(string caption, Icon icon)
		{
            // The service is cast without a null check, so it must be registered before this
            // dialog is created.
            this.statusBarService = (IStatusBarService)ServiceManager.Services.GetService(typeof(IStatusBarService));
            this.text = caption;

            InitializeComponent();

            this.pictureBox1.Image = icon.ToBitmap();

            // These subscriptions are removed in OnClosing; without that, the service would keep
            // calling into a closed form.
            statusBarService.StartProgress += new EventHandler(OnStartProgress);
            statusBarService.Progress += new EventHandler(OnProgress);
            statusBarService.FinishProgress += new EventHandler(OnFinishProgress);
      
            // The bar starts from the service's current state, so a run that is already under way
            // shows its progress right away.
            this.progressBar1.Minimum = 0;
            this.progressBar1.Maximum = statusBarService.Total;
            this.progressBar1.Value = statusBarService.Value;
            startTicks = DateTime.Now.Ticks;
            SetProgressStatus(statusBarService.Message);
        }

        #region wasCancelled
        /// <summary>
        /// Liefert <code>true</code>, wenn die Verarbeitung abgebrochen wurde,
        /// ansonsten <code>false</code>.
        /// </summary>
        public bool WasCancelled
        {
            get
            {
                // Cancel is set only by OnCancelClicked after the user confirms, so this is true
                // only for a confirmed stop.
                return DialogResult == DialogResult.Cancel;
            }
        }        
        #endregion
        #region OnFormLoad
        /// <summary>
        /// Einige Initializierungen durchführen, wenn dieses Fenster angezeigt wird.
        /// </summary>
        private void OnFormLoad(Object sender, EventArgs e)
        {
            // The caption labels are AutoSize and share their Location with the value labels, so
            // each value label is moved 5 pixels past its caption's measured width.
            ElapsedTimeInfoLabel.Left = ElapsedTimeLabel.Left + ElapsedTimeLabel.Width + 5;
            EstimatedTotalTimeInfoLabel.Left = EstimatedTotalTimeLabel.Left + EstimatedTotalTimeLabel.Width + 5;
        }
        #endregion
        #region OnClosing
        private void OnClosing(object sender, FormClosingEventArgs e)
        {
            statusBarService.StartProgress -= new EventHandler(OnStartProgress);
            statusBarService.Progress -= new EventHandler(OnProgress);
            statusBarService.FinishProgress -= new EventHandler(OnFinishProgress);
        }
        #endregion
        #region OnMouseDown
        private void OnMouseDown(object sender, MouseEventArgs e)
        {
            startX = e.X;
            startY = e.Y;
        }
        #endregion
        #region OnMouseMove
        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // Moves the form by the mouse offset since the press: pressing at X 10 and moving
                // to X 15 gives Left - (10 - 15), which moves the form 5 pixels right.
                Left = Left - (startX - e.X);
                Top = Top - (startY - e.Y);
            }
        }
        #endregion
        #region OnCancelClicked
        private void OnCancelClicked(object sender, EventArgs e)
        {
            IMessageService msgService = (IMessageService)
                TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(IMessageService));

            if (msgService != null)
            {
                // Cancel is both AcceptButton and CancelButton, so Enter and Escape also reach
                // this question; a yes sets Cancel, which closes the modal dialog, and None keeps
                // it open.
                if (msgService.AskQuestion(this, AreYouSureStopProcess, this.text))
                {
                    DialogResult = DialogResult.Cancel;
                }
                else
                {
                    DialogResult = DialogResult.None;
                }
            }
        }
        #endregion    
        #region OnStartProgress
        private void OnStartProgress(object sender, EventArgs e)
        {
            if (this.InvokeRequired)
            {
                // Service events may be raised on a worker thread; Invoke runs the handler on the
                // UI thread and blocks the caller until it returns.
                this.Invoke(new EventHandler(OnStartProgress), new object[] { sender, e });
                return;
            }

            // The elapsed and estimated times are measured from this moment, so they stay relative
            // to the time the dialog was created until StartProgress fires.
            startTicks = DateTime.Now.Ticks;

            progressBar1.Minimum = 0;
            progressBar1.Maximum = statusBarService.Total;
            progressBar1.Value = 0;
            SetProgressStatus(statusBarService.Message);
        }
        #endregion
        #region OnProgress
        private void OnProgress(object sender, EventArgs e)
        {
            if (InvokeRequired)
            {
                Invoke(new EventHandler(OnProgress), new object[] { sender, e });
                return;
            }

            // A Maximum of 0 means the total was not known when the bar was set up, so it is taken
            // from the service on the first update.
            if (progressBar1.Maximum == 0)
                progressBar1.Maximum = statusBarService.Total;

            progressBar1.Value = statusBarService.Value;
            SetProgressStatus(statusBarService.Message);

            // When the sender is a string, it becomes the text of the second line below the
            // header.
            string txt = sender as string;
            if (txt != null)
                SetProgressText(txt);

            long elapsedTime = DateTime.Now.Ticks - startTicks;

            TimeSpan ts = TimeSpan.FromTicks(elapsedTime);

            // The time shows only the Minutes, Seconds and Milliseconds parts; milliseconds keep
            // their first two digits, so 456 ms shows as 45 and 7 ms as 7.
            string sec = ts.Seconds.ToString();
            if (sec.Length == 1)
                sec = "0" + sec;

            string msec = ts.Milliseconds.ToString();
            if (msec.Length > 2)
                msec = msec.Substring(0, 2);

            SetElapsedTime(ts.Minutes.ToString().PadLeft(2, '0') + ":" + sec.PadLeft(2,'0') + "." + msec);

            if (statusBarService.Value != 0 &&
                statusBarService.Total != 0)
            {
                long estimatedTime = elapsedTime;
                try
                {
                    // The total is estimated by scaling the elapsed time by Total / Value: 30 s
                    // elapsed at Value 25 of Total 100 gives 30 / 0.25 = 120 s, shown as 2:00.0.
                    estimatedTime = (long)(elapsedTime / (((double)statusBarService.Value / (double)statusBarService.Total)));
                }
                catch (Exception)
                {
                }

                ts = TimeSpan.FromTicks(estimatedTime);

                sec = ts.Seconds.ToString();
                if (sec.Length == 1)
                    sec = "0" + sec;

                msec = ts.Milliseconds.ToString();
                if (msec.Length > 2)
                    msec = msec.Substring(0, 2);

                SetEstimatedTotalTime(ts.Minutes.ToString() + ":" + sec.PadLeft(2,'0') + "." + msec);
            }
        }
        #endregion
        #region OnFinishProgress
        private void OnFinishProgress(object sender, EventArgs e)
        {
            if (this.InvokeRequired)
            {
                Invoke(new EventHandler(OnFinishProgress), new object[] { sender, e });
                return;
            }

            progressBar1.Minimum = 0;
            // Filling the bar to Maximum shows a finished run even if the last Progress value was
            // lower.
            progressBar1.Value = progressBar1.Maximum;
        }
        #endregion

        private void SetProgressStatus(string s)
        {
            // Only a changed text is written, which spares a repaint and a message pump on every
            // Progress event.
            if (HeaderLabel.Text.CompareTo(s) != 0)
            {
                this.HeaderLabel.Text = s;

                try
                {
                    HeaderLabel.Update();
                }
                catch (Exception)
                {
                }
                // Pumps pending window messages so the labels repaint and the Cancel button and
                // dragging keep working while the run blocks the UI thread.
                Application.DoEvents();
            }
        }

        private void SetProgressText(string s)
        {
            if (ProgressLabel.Text.CompareTo(s) != 0)
            {
                this.ProgressLabel.Text = s;

                try
                {
                    ProgressLabel.Update();
                }
                catch (Exception)
                {
                }
                Application.DoEvents();
            }
        }

        private void SetElapsedTime(string s)
        {
            // Unlike the status and progress text, the elapsed time is written and repainted on
            // every call, without comparing it first.
            this.ElapsedTimeInfoLabel.Text = s;

            try
            {
                ElapsedTimeInfoLabel.Update();
            }
            catch (Exception)
            {
            }
            Application.DoEvents();
        }

        private void SetEstimatedTotalTime(string s)
        {
            this.EstimatedTotalTimeInfoLabel.Text = s;

            try
            {
                EstimatedTotalTimeInfoLabel.Update();
            }
            catch (Exception)
            {
            }
            Application.DoEvents();
        }
    }
}
