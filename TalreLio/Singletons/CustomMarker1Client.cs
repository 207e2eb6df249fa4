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
    /// A client for one rule's marker, which removes that rule's violations from the range when the
    /// marked text changes.
    /// </summary>
    sealed class CustomMarker1Client : IVsTextMarkerClient
    {
            #region private data members

                private IVsTextView m_pView;
                private IVsTextLineMarker m_pLineMarker;
                private  IRule  rule;
                private string fileName;

            #endregion private data members

            #region "interface implementation"

                /// <summary>
                /// Built this way, FileName stays null until someone sets it.
                /// </summary>
                public CustomMarker1Client(IRule rule)
                {                    
                    this.rule = rule;                
                }

                public CustomMarker1Client(IRule rule, string fileName)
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
                    // Every exception is swallowed here, so a failed span lookup or removal leaves
                    // the violations in place without any report.
                    try
                    {
                        //remove from everywhere. Note we can get called when text is changed in the middle of the word the marker is on,
                        //and as a result can get called multiple times
                        if (m_pLineMarker != null)
                        {
                            // Markers in hidden files are left alone; only visible files have
                            // their violations removed.
                            if (RuleUtilities.IsFileHidden(FileName) == false)
                            {
                                TextSpan[] TSpan = new TextSpan[1];
                                int startln;int startpos;int endLine; int endPos;
                                // The result code is not checked, so if the call fails the range
                                // comes from the default-initialised span.
                                Int32 hr = m_pLineMarker.GetCurrentSpan(TSpan);
                                startln = TSpan[0].iStartLine; startpos = TSpan[0].iStartIndex; endLine = TSpan[0].iEndLine; endPos = TSpan[0].iEndIndex;
                                // This removes every violation inside the marker's current span,
                                // not just this rule's, because the rule is not passed along.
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

                /// <summary>
                /// Nothing needs doing here because the editor discards the marker together with
                /// the buffer.
                /// </summary>
                public void OnBeforeBufferClose()
                {
                    //the marker is automatically removed
                   
                }

                public void OnBufferSave(string pszFileName)
                {
                }

                #endregion

    }
   
}
