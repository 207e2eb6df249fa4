/*
 * Hosts a standard ProgressBar, docked to fill this control, inside a double-buffered user control
 * and reports progress to it through IProgressMonitor. The Minimum, Maximum and Value setters
 * check InvokeRequired. If the caller is on another thread, they marshal through Invoke to the
 * matching TrySet helper; otherwise they call it directly. BeginProgress sets the range from 0 to
 * the given total, Worked(int) moves the bar, and Done puts the value back to 0.
 */
using System.Windows.Forms;
using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.CodeItRight.Gui
{
    /// <summary>
    /// This control wraps a standard progress bar.
    /// <remarks>
    /// <p>
    /// The main use for the control is it's double buffered
    /// rendering.
    /// </p>
    /// </remarks>
    /// </summary>
    public sealed class CustomProgressBar : UserControl, IProgressMonitor
    {
        private ProgressBar progressBar;

        public CustomProgressBar()
        {
            // Double buffering cuts flicker when the bar repaints often during long work.
            SetStyle(ControlStyles.OptimizedDoubleBuffer, true);

            progressBar = new System.Windows.Forms.ProgressBar();
            progressBar.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Controls.Add(progressBar);
        }

        #region public properties

        public int Minimum
        {
            get {return progressBar.Minimum; }
            set
            {
                // Invoke runs the setter synchronously on the thread that owns the bar's handle,
                // so the caller blocks until the value is applied.
                if(progressBar.InvokeRequired)
                    progressBar.Invoke(new PropertySetter(TrySetMinimum), new object []{value});
                else
                    TrySetMinimum(value);
            }
        }

        public int Maximum
        {
            get {return progressBar.Maximum; }
            set
            {
                if(progressBar.InvokeRequired)
                    progressBar.Invoke(new PropertySetter(TrySetMaximum), new object []{value});
                else
                    TrySetMaximum(value);
            }
        }

        public int Value
        {
            get { return progressBar.Value; }
            set
            {
                if(progressBar.InvokeRequired)
                    progressBar.Invoke(new PropertySetter(TrySetValue), new object []{value});
                else
                    TrySetValue(value);
            }
        }

        #endregion
        #region IProgressMonitor Members

        public void BeginProgress(string label, int totalProgress)
        {
            // the default implementation just ignores the label
            this.Minimum = 0;
            this.Maximum = totalProgress;
        }

        public void Worked(string text, int progress)
        {
        }

        public void Worked(int progress)
        {
            this.Value = progress;
            // DoEvents handles pending window messages, so the bar can repaint even when the work
            // loop calling Worked runs on the UI thread.
            Application.DoEvents();
        }

        public void Done()
        {
            // If Minimum is above 0, TrySetValue drops this write and the bar keeps its last
            // value.
            this.Value = 0;
        }

        public void BeginExponentProgress(string label)
        {
            // the default implementation just ignores the label
        }

        #endregion

        #region private properties and methods
        private delegate void PropertySetter(int value);

        private void TrySetMinimum(int a)
        {
            progressBar.Minimum = a;
        }

        private void TrySetMaximum(int a)
        {
            progressBar.Maximum = a;
        }

        private void TrySetValue(int a)
        {
            // Values outside the current range are ignored rather than passed to ProgressBar,
            // which would throw; with Minimum 0 and Maximum 10, a value of 11 or -1 leaves the bar
            // unchanged.
            if(a>=Minimum)
                if(a<=Maximum)
                progressBar.Value = a;
        }
        #endregion
    }
}
