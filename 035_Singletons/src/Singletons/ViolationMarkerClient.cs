/*
 * Acts as the editor's callback object for one rule-violation marker, holding the rule given at
 * construction and a text view, document path and line marker that are supplied later through the
 * setters. For tip-text and mouse-cursor requests, it reads the marker's current span and passes
 * the rule, path, view and span to GuiNotifyExtension's hover handler, with only the final flag
 * differing between the two. When the marker is invalidated, it asks MarkerAdornmentManager to
 * remove the violations inside that span for the stored path. The remaining callbacks do nothing,
 * and those that return a value report S_OK.
 */
using System;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.TextManager.Interop;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.Core.ExceptionHandling;

namespace Singletons
{
    internal class ViolationMarkerClient : IVsTextMarkerClient, IVsMouseCursorProvider
    {
        #region Private Fields

        private IVsTextView textView;
        /// <summary>
        /// Returned by GetMarkerText; MarkerInvalidated uses it to say which document's violations
        /// to remove and does nothing while it is null or empty.
        /// </summary>
        private String documentPath;
        /// <summary>
        /// While this is null, the tip and cursor handlers pass a default TextSpan and
        /// MarkerInvalidated does nothing.
        /// </summary>
        private IVsTextLineMarker marker;

        private IRule rule;

        #endregion

        #region Constructors

        /// <summary>
        /// Only the rule is fixed here; view, path and marker start out null.
        /// </summary>
        public ViolationMarkerClient(IRule rule)
        {
            this.rule = rule;
        }

        #endregion

        #region Public Methods

        public IVsTextView GetTextView()
        {
            return textView;
        }

        public void SetTextView(IVsTextView value)
        {
            textView = value;
        }

        public String GetMarkerText()
        {
            return documentPath;
        }

        public void SetMarkerText(String value)
        {
            documentPath = value;
        }

        public IVsTextLineMarker GetLineMarker()
        {
            return marker;
        }

        public void SetLineMarker(IVsTextLineMarker value)
        {
            marker = value;
        }

        #endregion

        public Int32 ExecMarkerCommand(IVsTextMarker pMarker, int iItem)
        {
            return VSConstants.S_OK;
        }

        public Int32 GetMarkerCommandInfo(IVsTextMarker pMarker, int iItem, String[] pbstrText, uint[] pcmdf)
        {
            return VSConstants.S_OK;
        }

        public Int32 GetTipText(IVsTextMarker pMarker, String[] pbstrText)
        {
            try
            {
                // The first slot is filled before anything that could throw, so the out value is
                // set even when the catch block runs.
                if (pbstrText != null)
                    pbstrText[0] = "";

                // If marker is null the array keeps its default span, and that span is what gets
                // passed on.
                var spans = new TextSpan[1];

                if (marker != null)
                    marker.GetCurrentSpan(spans);

                // The false flag here versus true in SetMouseCursor is the only difference between
                // the two hover notifications.
                GuiNotifyExtension.Instance().OnContinuousValidationMarkerMouseHover(rule, documentPath, textView, spans[0], false);
            }
            catch (Exception exp)
            {
                // The error is logged and S_OK is still returned, so the editor sees success
                // either way.
                UnhandledExceptionManager.LogExceptionHandler("BaseIRMarkerClient->GetTipText: ", exp);
            }

            return VSConstants.S_OK;
        }

        public void MarkerInvalidated()
        {
            try
            {
                if (marker != null)
                {
                    if (string.IsNullOrEmpty(GetMarkerText()) == false)
                    {
                        var span = new TextSpan[1];
                        marker.GetCurrentSpan(span);

                        // The bounds come from the span the marker tracks now, so edits that moved
                        // the marker since it was placed are taken into account.
                        MarkerAdornmentManager.Instance().RemoveViolationsInSpan(GetMarkerText(), 
                            span[0].iStartLine, span[0].iStartIndex, 
                            span[0].iEndLine, span[0].iEndIndex);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        public Int32 OnAfterMarkerChange(IVsTextMarker pMarker)
        {
            return VSConstants.S_OK;
        }

        public void OnAfterSpanReload()
        {
        }

        public void OnBeforeBufferClose()
        {
        }

        public void OnBufferSave(String pszFileName)
        {
        }

        /// <summary>
        /// Uses the same span lookup as GetTipText, but with no exception handler and with the
        /// hover flag set to true.
        /// </summary>
        public Int32 SetMouseCursor(uint dwReserved)
        {
            var span = new TextSpan[1];

            if (marker != null)
                marker.GetCurrentSpan(span);

            GuiNotifyExtension.Instance().OnContinuousValidationMarkerMouseHover(rule, documentPath, textView, span[0], true);

            return VSConstants.S_OK;
        }
    }
}
