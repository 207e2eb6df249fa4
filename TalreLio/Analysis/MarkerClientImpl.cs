using System;
using System.Timers;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.TextManager.Interop;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.Core.ExceptionHandling;

namespace Analysis
{
    #region MarkerClientBase
    /// <summary>
    /// Reacts to mouse hover and tip requests on a marker by showing the instant review tooltip for
    /// its rule. The view, text and marker fields stay null until their setters are called.
    /// </summary>
    internal class MarkerClientBase : IVsTextMarkerClient, IVsMouseCursorProvider
    {
        #region Private Fields

        private IVsTextView textView;
        private string filePath;
        private IVsTextLineMarker marker;
        /// <summary>
        /// The timer is static, so all marker clients share it. One client's hover shows the
        /// tooltip and suppresses hover tooltips from every client for about one second.
        /// </summary>
        private static Timer timer = CreateTimer();
        private IRule rule;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="MarkerClientBase"/> class.
        /// </summary>
        /// <param name="rule">The rule.</param>
        public MarkerClientBase(IRule rule)
        {
            this.rule = rule;

            // Each new client resets the shared timer. Its static Elapsed handler is added once,
            // where the timer is created, so it keeps no client alive.
            timer.Interval = 1000d;
            timer.Enabled = false;
        }

        private static Timer CreateTimer()
        {
            Timer sharedTimer = new Timer();
            sharedTimer.Elapsed += OnTimerElapsed;
            return sharedTimer;
        }

        #endregion

        #region Accessors

        /// <summary>
        /// Gets the text view.
        /// </summary>
        /// <returns>The text view.</returns>
        public IVsTextView GetTextView()
        {
            return textView;
        }

        /// <summary>
        /// Sets the text view.
        /// </summary>
        /// <param name="value">The text view.</param>
        public void SetTextView(IVsTextView value)
        {
            textView = value;
        }

        /// <summary>
        /// Gets the file path.
        /// </summary>
        /// <returns>The file path.</returns>
        public string GetMarkerText()
        {
            // This returns the filePath field, which holds whatever SetMarkerText stored. The
            // tooltip receives it as its path argument.
            return filePath;
        }

        /// <summary>
        /// Sets the file path.
        /// </summary>
        /// <param name="value">The file path.</param>
        public void SetMarkerText(string value)
        {
            filePath = value;
        }

        /// <summary>
        /// Gets the marker.
        /// </summary>
        /// <returns>The marker.</returns>
        public IVsTextLineMarker GetLineMarker()
        {
            return marker;
        }

        /// <summary>
        /// Sets the marker.
        /// </summary>
        /// <param name="value">The marker.</param>
        public void SetLineMarker(IVsTextLineMarker value)
        {
            marker = value;
        }

        #endregion

        #region Interface Implementations

        #region IVsMouseCursorProvider

        /// <summary>
        /// Setups the mouse cursor.
        /// </summary>
        /// <returns>
        /// The method call succeeded.
        /// </returns>
        public int SetMouseCursor(uint dwReserved)
        {
            // While the shared timer runs, hover is ignored, so the tooltip is shown at most once
            // per second across all markers.
            if (timer.Enabled)
            {
                return VSConstants.S_OK;
            }

            // The timer starts before the tooltip is shown, so the next hover within one second is
            // ignored even if Show throws.
            timer.Start();

            // If no marker is set, the span stays at its default zero value and the tooltip is
            // still shown with it.
            var textSpans = new TextSpan[1];
            
            if (marker != null)
            {
                int hr = marker.GetCurrentSpan(textSpans);
            }

            // The final true argument marks this as a mouse-hover request. GetTipText passes
            // false.
            InstantReviewTooltip.Instance.Show(rule, filePath, textView, textSpans[0], true);
            
            return VSConstants.S_OK;
        }

        #endregion

        #region IVsTextMarkerClient

        public void MarkerInvalidated()
        {
        }

        public int OnAfterMarkerChange(IVsTextMarker pMarker)
        {
            return VSConstants.S_OK;
        }

        public void OnAfterSpanReload()
        {
        }

        public void OnBeforeBufferClose()
        {
        }

        public void OnBufferSave(string pszFileName)
        {
        }

        public int ExecMarkerCommand(IVsTextMarker pMarker, int iItem)
        {
            return VSConstants.S_OK;
        }

        public int GetMarkerCommandInfo(IVsTextMarker pMarker, int iItem, string[] pbstrText, uint[] pcmdf)
        {
            return VSConstants.S_OK;
        }

        /// <summary>
        /// This always returns S_OK, even if the span lookup or the tooltip throws. Such exceptions
        /// are only logged.
        /// </summary>
        public int GetTipText(IVsTextMarker pMarker, string[] pbstrText)
        {
            try
            {
                if (null != pbstrText)
                {
                    /*
                     * To avoid the multiple popups in the statusbar we have to clear 
                     * the pbstrText[0] string since this method is always called 
                     * when the GetTextSpanBounds
                     * method is called.
                     */
                    pbstrText[0] = String.Empty;
                }

                var textSpans = new TextSpan[1];

                if (marker != null)
                {
                    /*
                     * There was an issue reported that the method sometimes throws an InvalidComObjectException. 
                     * After researching our options we decided to wrapped it by a try-catch block 
                     * and only log any problems.
                     */
                    int hr = marker.GetCurrentSpan(textSpans);
                }

                // The tooltip is shown by this call itself. The tip text returned to the editor is
                // empty or left unchanged.
                InstantReviewTooltip.Instance.Show(rule, filePath, textView, textSpans[0], false);
            }
            catch (Exception ex)
            {
                UnhandledExceptionManager.LogExceptionHandler("BaseIRMarkerClient->GetTipText: ", ex);
            }
            
            return VSConstants.S_OK;
        }

        #endregion

        #region Private Methods

        private static void OnTimerElapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                // Elapsed is raised on a thread-pool thread, not the UI thread that starts the
                // timer.
                lock (timer)
                {
                    timer.Enabled = false;
                }
            }
            catch (Exception)
            {
            }
        }

        #endregion

        #endregion
    }
    #endregion

    /// <summary>
    /// Adds nothing to the base class. It exists so that callers can create a separate client type.
    /// </summary>
    internal sealed class DefaultMarkerClient : MarkerClientBase
    {
        public DefaultMarkerClient(IRule rule)
            : base(rule)
        {
        }
    }

    internal sealed class AlternateMarkerClient : MarkerClientBase
    {
        public AlternateMarkerClient(IRule rule)
            : base(rule)
        {
        }
    }
}
