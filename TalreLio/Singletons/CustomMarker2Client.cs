using System;
using System.Linq;
using System.Security.Permissions;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.TextManager.Interop;
using Microsoft.VisualStudio.OLE.Interop;

using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.Core.Services;

namespace Singletons
{
    /// <summary>
    /// A client for custom marker 2; it also provides a mouse cursor hook, which does nothing.
    /// </summary>
    sealed class CustomMarker2Client : IVsTextMarkerClient, IVsMouseCursorProvider
    {
            #region private data members

                private IVsTextView m_pView;
                private IVsTextLineMarker m_pLineMarker;
                private  IRule  rule;
                private string fileName;
            #endregion private data members

            #region "interface implementation"

            public CustomMarker2Client(IRule rule)
            {
                
                this.rule = rule;
                
            }

            public CustomMarker2Client(IRule rule, string fileName)
            {
                this.rule = rule;
                this.FileName = fileName;

            }
            public IVsTextView GetTextView()
            {
                return m_pView;
            }

            public void SetTextView(IVsTextView value)
            {
                m_pView = value;
            }

            public IVsTextLineMarker GetLineMarker()
            {
                return m_pLineMarker;
            }

            public void SetLineMarker(IVsTextLineMarker value)
            {
                m_pLineMarker = value;
            }

			public string FileName
			{
				get
				{
					return this.fileName;
				}
				set
				{
					this.fileName = value;
				}
			}

            public int ExecMarkerCommand(IVsTextMarker pMarker, int iItem)
            {
                //called if user executes extended commands defined on marker using
                // IVsMarkerCommandProvider

                return VSConstants.S_OK;
            }

            public int GetMarkerCommandInfo(IVsTextMarker pMarker, int iItem, string [] pbstrText, uint [] pcmdf)
            {
                return VSConstants.S_OK;
            }

            public int GetTipText(IVsTextMarker pMarker, string [] pbstrText)
            {
                try
                {
                    // Giving an empty string means no tip text is shown, and a null or zero-length
                    // array is caught and logged instead of thrown.
                    pbstrText[0] = "";
                }
                catch (Exception ex)
                {
                    TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogExceptionHandler("CustomMarker2Client->GetTipText: ", ex);
                }
                return VSConstants.S_OK;
            }

            /*
                App is reponsible for removing the marker when the text for which the marker was applied changes.  The
                editor just tracks the span of the marker.  If the editor gets a MarkerInvalidated notification it does
                not remove the marker itself.  It trusts the app to do that as there are times when the app would prefer
                to keep the marker.
            */
            public void MarkerInvalidated()
            {
                // All exceptions are swallowed, so an error here never reaches the editor.
                try
                {
                    //remove from everywhere. Note we can get called when text is changed in the middle of the word the marker is on,
                    //and as a result can get called multiple times
                    if (m_pLineMarker != null)
                    {
                            // If FileName was never set, null is what gets passed for the
                            // hidden-file check.
                            if (RuleUtilities.IsFileHidden(FileName) == false)
                            {
                                TextSpan[] TSpan = new TextSpan[1];
                                int startln;int startpos;int endLine; int endPos;
                                // The HRESULT is ignored, so the span values are used even if the
                                // call failed.
                                Int32 hr = m_pLineMarker.GetCurrentSpan(TSpan);
                                startln = TSpan[0].iStartLine; startpos = TSpan[0].iStartIndex;	endLine = TSpan[0].iEndLine; endPos = TSpan[0].iEndIndex;
                                // Every violation inside the span is removed, whichever rule it
                                // belongs to. Being called more than once for the same edit just
                                // repeats the removal over the current span.
                                MarkerAdornmentManager.Instance().RemoveViolationsInRange(FileName, startln, startpos, endLine, endPos);
                            }
                    }


                }
                catch (Exception)
                {
                    
                }
            }

            public int OnAfterMarkerChange(IVsTextMarker pMarker)
            {
                return VSConstants.S_OK;
            }

            /*
                this method is useful when you are using markers to track a unit of text as the user edits.
                the marker span will reload automatically, so you do not need to remove and re-add - rather you
                would expand and collapse your area of interest based on what the user is doing that is in that
                area of interest.

                when this method is called, the app should make sure the marker is not in a corrupt state with respect to
                its own understanding, and repair it itself by calling something like TextLayer::MarkArea()
            */
            public void OnAfterSpanReload()
            {
               
            }

            public void OnBeforeBufferClose()
            {
                //the marker is automatically removed
                
            }

            public void OnBufferSave(string pszFileName)
            {
            }
            
            /// <summary>
            /// S_OK is returned without setting any cursor.
            /// </summary>
            public int SetMouseCursor(uint dwReserved)
            {
                return VSConstants.S_OK;
            }
            #endregion
        }
   
}
