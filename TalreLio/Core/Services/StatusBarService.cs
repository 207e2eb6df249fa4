/*
 * Tracks the progress of one task and of an outer overall count, draws the task's progress on a
 * DTE status bar, and raises events when each level starts, advances and finishes. The bar comes
 * from AddStatusBar, or from the ambience add-in service's application object on first use once
 * AddStatusBar has been called. BeginProgress opens a run, Worked moves it, and Done closes it and
 * stops any timer started by BeginExponentProgress. TotalBeginProgress, TotalWorked and TotalDone
 * manage the outer count on their own. Status bar errors inside SetProgressBar and Animate are
 * swallowed.
 */
using System;
using System.Windows.Forms;
using EnvDTE;
using EnvDTE80;

using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.Core.Services
{
    public sealed class StatusBarService : AbstractService, IStatusBarService, IDoubleProgressMonitor, IProgressMonitor
    {
        public event EventHandler StartProgress;
        public event EventHandler Progress;
        public event EventHandler FinishProgress;
        public event EventHandler TotalStartProgress;
        public event EventHandler TotalProgress;
        public event EventHandler TotalFinishProgress;

        private static Random rnd = new Random();

        private int total = 0;
        private int value = 0;
        private int totalTotal = 0;
        private int totalValue = 0;

        private Timer timer;
        private int count = 0;

        EnvDTE.StatusBar sb;

        /// <summary>
        /// Returns the cached bar. It does no lookup until AddStatusBar has run; after that, a null
        /// cache is filled from the ambience add-in service, so a non-StatusBar argument to
        /// AddStatusBar can still be recovered later.
        /// </summary>
        private EnvDTE.StatusBar SB
        {
            get {
                if (isSet)
                {
                    if (sb == null)
                    {
                        IAmbienceAddInService service = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
                        if (service != null)
                        {
                            if (service.ApplicationObject != null)
                            {
                                sb = service.ApplicationObject.StatusBar;
                            }
                        }
                    }
                }
                return sb;
            }
        }

        /// <summary>
        /// Set by AddStatusBar and never cleared, not even by UnloadService, so after unloading the
        /// getter may fetch the bar again.
        /// </summary>
        private bool isSet = false;
        /// <summary>
        /// Id handed out by the most recent BeginProgress(int); the id-taking Worked and Done
        /// overloads act only when the caller passes this value.
        /// </summary>
        private int actionId = 0;
        private static Random random = new Random();

        #region IStatusBarService members

        public IDoubleProgressMonitor ProgressMonitor
        {
            get {
                return this;
            }
        }

        string text = string.Empty;
        public string Message
        {
            get {
                return text;
            }
            set {
                text = value;
                // Reading SB fills the sb field, which is why the next line can use sb directly.
                if (SB != null) {
                    sb.Text = text;
                }
            }
        }

        public int Value
        {
            get {
                return value;
            }
        }

        public int Total
        {
            get {
                return total;
            }
        }

        public int TotalValue
        {
            get {
                return totalValue;
            }
        }

        public int TotalTotal
        {
            get {
                return totalTotal;
            }
        }

        /// <summary>
        /// Clears and hides the bar only if one was obtained, then drops the cached reference.
        /// </summary>
        public override void UnloadService()
        {
            if (sb != null)
            {
                SetProgressBar(false, string.Empty, 0, 0);
                sb = null;
            }
        }

        public void AddStatusBar(object statusBarObject)
        {
            // A value of another type leaves sb null, but isSet still becomes true so that SB can
            // look the bar up later.
            sb = statusBarObject as EnvDTE.StatusBar;
            isSet = true;
        }

        public void Animate(bool on, object status)
        {
            // Uses the field, not SB, so no lookup happens here and nothing is animated before a
            // bar has been cached.
            if (sb != null) {
                try {
                    sb.Animate(on, status);
                } catch (Exception) { // ignore error
                }
            }
        }

        public void BeginProgress(string label, int totalProgress)
        {
            // total is assigned after the bar is drawn, which works because SetProgressBar takes
            // the total as an argument.
            this.value = 0;
            SetProgressBar(true, label, 0, totalProgress);
            Message = label;
            this.total = totalProgress;
            OnStartProgress(EventArgs.Empty);
        }

        public int BeginProgress(int totalProgress)
        {
            this.value = 0;
            SetProgressBar(true, Message, 0, totalProgress);
            this.total = totalProgress;
            OnStartProgress(EventArgs.Empty);
            // The id is drawn from 1 to 99; calls to Worked and Done carrying any other id are
            // ignored.
            actionId = random.Next(1, 100);
            return actionId;
        }

        public void Worked(int callerId, int progress)
        {
            if (actionId != callerId) {
                return;
            }
            Worked(progress);
        }

        public void Done(int callerId)
        {
            if (actionId != callerId) {
                return;
            }
            Done();
        }

        public void Worked(string text, int progress)
        {
            // The value is stored even when it exceeds total, but the bar is redrawn only for
            // values up to total; with total 50, Worked("x", 60) sets Value to 60 and leaves the
            // bar where it was.
            this.value = progress;
            if (progress <= total) {
                SetProgressBar(true, Message, progress, total);
            }
            // This overload raises Progress with the text as sender instead of this service.
            OnProgress(text, EventArgs.Empty);
        }

        public void Worked(int progress)
        {
            this.value = progress;
            if (progress <= total) {
                SetProgressBar(true, Message, progress, total);
            }
            OnProgress(EventArgs.Empty);
        }

        public void Done()
        {
            // Handlers run before the reset, so they can still read the final Value; Total is
            // never reset here.
            OnFinishProgress(EventArgs.Empty);

            value = 0;
            // Clears the field directly, so no status bar text is written through Message.
            text = string.Empty;
            SetProgressBar(false, string.Empty, 0, 0);
            // stop timer
            if (timer != null) {
                timer.Enabled = false;
                timer.Tick -= new EventHandler(TimerTick);
                timer = null;
            }
        }

        public void TotalBeginProgress(int totalProgress)
        {
            this.totalValue = 0;
            totalTotal = totalProgress;
            OnTotalStartProgress(EventArgs.Empty);
        }

        public void TotalWorked()
        {
            // Increments without comparing against TotalTotal, so extra calls push TotalValue
            // above it.
            this.totalValue++;
            OnTotalProgress(EventArgs.Empty);
        }

        public void TotalDone()
        {
            OnTotalFinishProgress(EventArgs.Empty);
            // TotalTotal is kept until the next TotalBeginProgress.
            totalValue = 0;
        }

        /// <summary>
        /// Starts a 100 ms timer that moves value along a logarithmic curve toward 100; the label
        /// is not used, and the timer keeps running until Done stops it.
        /// </summary>
        public void BeginExponentProgress(string label)
        {
            value = 10;
            total = 100;
            count = 0;
            timer = new Timer();
            timer.Interval = 100;
            timer.Tick += new EventHandler(TimerTick);
            timer.Enabled = true;
        }

        private void TimerTick(object sender, EventArgs e)
        {
            // Once the curve reaches total each tick does nothing, though the timer still fires
            // until Done.
            if (value == total) {
                return;
            }

            count ++;
            // value is the base-100 logarithm of the tick count times 100: tick 1 gives 0 (below
            // the starting 10), tick 10 gives 50 and tick 100 gives 100, so the bar moves fast at
            // first and then slows.
            value = (int)((Math.Log(count) / Math.Log(100)) * 100);

            SetProgressBar(true, text, value, total);
            OnProgress(EventArgs.Empty);
        }

        #endregion

        #region custom event invoke

        void OnStartProgress(EventArgs e)
        {
            if (this.StartProgress != null) {
                StartProgress(this, e);
            }
        }

        void OnProgress(EventArgs e)
        {
            if (this.Progress != null) {
                Progress(this, e);
            }
        }

        void OnProgress(string text, EventArgs e)
        {
            if (this.Progress != null) {
                Progress(text, e);
            }
        }

        void OnFinishProgress(EventArgs e)
        {
            if (this.FinishProgress != null) {
                FinishProgress(this, e);
            }
        }

        void OnTotalStartProgress(EventArgs e)
        {
            if (this.TotalStartProgress != null) {
                TotalStartProgress(this, e);
            }
        }

        void OnTotalProgress(EventArgs e)
        {
            if (this.TotalProgress != null) {
                TotalProgress(this, e);
            }
        }

        void OnTotalFinishProgress(EventArgs e)
        {
            if (this.TotalFinishProgress != null) {
                TotalFinishProgress(this, e);
            }
        }

        #endregion

        #region utility members

        /// <summary>
        /// All status bar drawing goes through here; reading SB may trigger the lazy lookup, and
        /// any exception from the bar is discarded so drawing errors do not reach callers.
        /// </summary>
        void SetProgressBar(bool on, string label, int pos, int total)
        {
            try
            {
                if (SB != null) {
                    sb.Progress(on, label, pos, total);
                }
            } catch (Exception) { // ignore error
            }
        }

        #endregion
    }
}
