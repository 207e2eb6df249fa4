/*
 * Tracks the editor views that carry code-review markers, and creates, lists and removes those
 * markers in the views' text buffers. Each view that gets a marker is entered in a dictionary with
 * a TextLinesListener, and OnUnsubscribed removes that entry again. Every method that touches the
 * dictionary locks on it with Monitor.TryEnter, and logs instead of waiting when the lock is
 * taken. Marker kinds are numbered 1 to 8, and GetCustomTextMarkerID turns a number into the
 * editor's registered marker type ID. InitializeService sorts those IDs into an instant set (kinds
 * 1 and 2) and a review set (kinds 3 to 8), and the clearing methods filter on these sets. Markers
 * are created through the UI invoker service, and adornments and MarkerStore entries are cleared
 * together with the editor markers.
 */
using Microsoft.VisualStudio.TextManager.Interop;
using TalreLio.CodeItRight.Markers;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;
using TalreLio.CodeItRight.RulesEngine;
using System;
using System.Collections.Generic;
using System.Drawing;
using TalreLio.CodeObjectModel.Reflection;
using Microsoft.VisualStudio.Shell.Interop;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio;
using System.Threading;

namespace Singletons
{
    /// <summary>
    /// The service saves all opened documents and provides methods to add text markers to the text lines.
    /// </summary>
    internal sealed class DocumentMarkerService : TextMarkerService
    {
        #region Fields

        /// <summary>
        /// Built on first use in ClearInstantReviewMarkers and reused for every later asynchronous
        /// ClearAdornments call; being static, it is shared by all instances.
        /// </summary>
        static TalreLio.Core.Services.UserInvocationHandler _clearAdornmentsHandler;
        /// <summary>
        /// Maps each subscribed view to its listener and is also the lock object for all dictionary
        /// work. UnloadService sets it to null, after which the null checks make the subscription
        /// methods do nothing.
        /// </summary>
        IDictionary<IVsTextView, TextLinesListener> _processedDocuments = new Dictionary<IVsTextView, TextLinesListener>();
        /// <summary>
        /// Used as a set: the keys are the registered marker type IDs of kinds 3 to 8 and the
        /// values stay null. ClearDocumentMarkers and RefreshRegion remove markers whose type is a
        /// key here.
        /// </summary>
        IDictionary<int, string> _reviewMarkerTypes = new Dictionary<int, string>();
        /// <summary>
        /// Same set form for kinds 1 and 2; ClearInstantMarkers removes these, and
        /// ClearDocumentMarkers removes them only when deleteInstantMarkers is true.
        /// </summary>
        IDictionary<int, string> _instantMarkerTypes = new Dictionary<int, string>();
        #endregion

        #region Constructors
        #endregion

        #region Indexers
        #endregion

        #region Properties

        /// <summary>
        /// Gets the processed documents from internal dictionary.
        /// </summary>
        public IDictionary<IVsTextView, TextLinesListener> DocumentMarkers => this._processedDocuments;

        #endregion

        #region Methods
        /// <summary>
        /// Iterates over the subscribed documents and resubscribes them.
        /// </summary>
        public override void SubscribeDocuments()
        {
            // The dictionary doubles as the lock object and Monitor.TryEnter throws
            // ArgumentNullException on null, so it must be non-null before the lock is tried.
            if (this._processedDocuments != null)
            {
                // TryEnter does not wait: if another thread holds the dictionary, the whole pass
                // is skipped and only a log line records it. Monitor is reentrant, so a call made
                // while this thread already holds the lock still succeeds.
                if (Monitor.TryEnter(this._processedDocuments))
                {
                    try
                    {
                        if (this._processedDocuments != null)
                        {
                            foreach (var item in this._processedDocuments)
                            {
                                var view = item.Value;
                                // Listeners that already report an attached view are left as they
                                // are; each of the others is attached again to the view stored as
                                // its key.
                                if (!view.IsViewAttached())
                                {
                                    {
                                        view.Attach(item.Key);
                                    }
                                }
                            }
                        }
                    }
                    finally { Monitor.Exit(this._processedDocuments); }
                }
                else
                {
                    UnhandledExceptionManager.LogHandler("SubscribeDocuments-> _processedDocuments lock failed.");
                }
            }
        }

        /// <summary>
        /// Detaches the view's listener from the view's text buffer. The dictionary entry is not
        /// removed here, since removal is done by OnUnsubscribed. Views not in the dictionary, and
        /// views whose buffer cannot be fetched, are ignored.
        /// </summary>
        public override void UnsubscribeDocument(IVsTextView vsTextView)
        {
            if (this._processedDocuments != null)
            {
                if (Monitor.TryEnter(this._processedDocuments))
                {
                    try
                    {
                        if (this._processedDocuments != null)
                        {
                            if (this._processedDocuments.ContainsKey(vsTextView))
                            {
                                var text = this._processedDocuments[vsTextView];
                                IVsTextLines lines = null;
                                if (vsTextView != null)
                                {
                                    // Detach takes the buffer, not the view, so the buffer is
                                    // fetched first; the HRESULT is not checked and a null buffer
                                    // simply skips the detach.
                                    int hr = vsTextView.GetBuffer(out lines);
                                    if (lines != null)
                                    {
                                        text.Detach(lines);
                                    }
                                }
                            }
                        }
                    }
                    finally { Monitor.Exit(this._processedDocuments); }
                }
                else
                {
                    UnhandledExceptionManager.LogHandler("UnsubscribeDocument-> _processedDocuments lock failed.");
                }
            }
        }
        /// <summary>
        /// Registers a view the first time a marker is placed in it. A view already in the
        /// dictionary is left untouched, so repeated calls from CreateTextMarker give only one
        /// listener per view.
        /// </summary>
        public void SubscribeDocument(string fileName, IVsTextView textView)
        {
            if (this._processedDocuments != null)
            {
                if (Monitor.TryEnter(this._processedDocuments))
                {
                    try
                    {
                        if (this._processedDocuments != null)
                        {
                            if (!this._processedDocuments.ContainsKey(textView))
                            {
                                TextLinesListener textMarkerManager = new TextLinesListener(fileName);
                                // Hooks OnUnsubscribed, whose parameters are the listener and its
                                // view, so the listener can drive removal of this entry; Clear
                                // also calls OnUnsubscribed directly.
                                textMarkerManager.AddLinesChanged(new TextViewCreatedHandler(OnUnsubscribed));
                                this._processedDocuments.Add(textView, textMarkerManager);
                                textMarkerManager.Attach(textView);
                            }
                        }
                    }
                    finally { Monitor.Exit(this._processedDocuments); }
                }
                else
                {
                    UnhandledExceptionManager.LogHandler("SubscribeDocument-> _processedDocuments lock failed.");
                }
            }
        }
        /// <summary>
        /// Places a marker with no rule, so the StyleCop override in CreateTextMarker never applies
        /// here, and the marker that is returned is not kept.
        /// </summary>
        public override void AddTextMarker(string fileName, IVsTextView ppView, TextSpan span, int markerIndex)
        {
            IVsTextLineMarker marker = CreateTextMarker(fileName, ppView, span, markerIndex, null);
        }
        /// <summary>
        /// Creates one editor line marker of kind markerIndex over span in the view's buffer.
        /// Returns null when the view or its buffer is missing, or when the kind selects no case.
        /// Example: markerIndex 4 with a non-StyleCop rule maps through GetCustomTextMarkerID to
        /// the type ID of ProductGuid06, clears instant markers in the span, creates a WarningRule
        /// client marker and subscribes the view.
        /// </summary>
        public IVsTextLineMarker CreateTextMarker(string fileName, IVsTextView ppView, TextSpan span, int markerIndex, IRule rule)
        {
            IVsTextLineMarker marker = null;
            if (ppView != null)
            {
                IVsTextLines textLines = null;
                int hr = ppView.GetBuffer(out textLines);
                if (textLines != null)
                {
                    // One-slot array that CreateLineMarker fills with the new marker; the setters
                    // below and the return value all read slot 0.
                    IVsTextLineMarker[] textLineMarkers = new IVsTextLineMarker[1];
                    UserInterfaceInvokerService uiServ = (UserInterfaceInvokerService)(UserInterfaceInvokerService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(UserInterfaceInvokerService));
                    IPackageService ps = (IPackageService)(IPackageService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(IPackageService));
                    bool isStyleCopRule = false;
                    if (rule != null)
                    {
                        isStyleCopRule = rule.IsStyleCopRule;
                    }
                    // A StyleCop rule replaces the caller's kind with 8, so it gets the StyleCop
                    // marker type whatever index was passed.
                    if (isStyleCopRule)
                    {
                        markerIndex = 8;
                    }
                    int mi = GetCustomTextMarkerID(markerIndex);

                    // Kinds 3 to 8 are review kinds. Before one is placed, instant markers (kinds
                    // 1 and 2) in the same span are removed, so the two do not overlap there.
                    // Instant kinds skip this step.
                    if (markerIndex > 2)
	                {
		                ClearInstantMarkers(fileName, ppView, span.iStartLine, span.iStartIndex,
			                span.iEndLine, span.iEndIndex);
	                }
                    if (isStyleCopRule)
	                {
                        StyleCopRule sctm = new StyleCopRule(rule);
                        // CreateLineMarker runs inside the UI invoker delegate. The setters below
                        // read textLineMarkers[0] after the invoke call returns, so they get the
                        // new marker only if the delegate has run by then.
                        uiServ.InvokeOnUserInterface(delegate
                        {
                            int endp = textLines.CreateLineMarker(mi, span.iStartLine, span.iStartIndex, span.iEndLine,
                            span.iEndIndex, sctm, textLineMarkers);
                        });
                        sctm.SetTextView(ppView);
                        sctm.SetMarkerText(fileName);
                        sctm.SetLineMarker(textLineMarkers[0]);
                    }
                    else
	                {
                        // Kind 8 reaches this switch only without a StyleCop rule. Then, like kind
                        // 0 or any kind above 8, it falls to default and no marker is created, so
                        // null is returned. SubscribeDocument still runs, and for kind 8 and above
                        // the instant clearing has already run.
                        switch (markerIndex)
                        {
                            case 1:
                                CustomMarker1Client customMarker1 = new CustomMarker1Client(rule, fileName);
                                // Unlike the other cases, the client's setters and the adornment
                                // registration run inside the delegate, right after
                                // CreateLineMarker fills slot 0.
                                uiServ.InvokeOnUserInterface(delegate
                                {
                                    int endp = textLines.CreateLineMarker(mi, span.iStartLine, span.iStartIndex, span.iEndLine,
                                    span.iEndIndex, customMarker1, textLineMarkers);
                                    customMarker1.SetTextView(ppView);
                                    customMarker1.SetLineMarker(textLineMarkers[0]);
                                    if (span.iStartLine != span.iEndLine || span.iStartIndex != span.iEndIndex)
                                    {
                                        MarkerAdornmentManager.Instance().AddMarkerViolation(
                                            null, fileName, span.iStartLine, span.iStartIndex, span.iEndLine,
                                            span.iEndIndex, textLineMarkers[0]);
                                    }
                                });
                                break;
                            case 2:
                                CustomMarker2Client customMarker2 = new CustomMarker2Client(rule, fileName);
                                uiServ.InvokeOnUserInterface(delegate
                                {
                                    int endp = textLines.CreateLineMarker(mi, span.iStartLine, span.iStartIndex, span.iEndLine,
                                    span.iEndIndex, customMarker2, textLineMarkers);
                                });
                                customMarker2.SetTextView(ppView);
                                customMarker2.SetLineMarker(textLineMarkers[0]);
                                // Same non-empty-span test as kind 1, but here it runs after the
                                // delegate and passes whatever slot 0 holds at that point.
                                if (span.iStartLine != span.iEndLine || span.iStartIndex != span.iEndIndex)
                                {
                                    MarkerAdornmentManager.Instance().AddMarkerViolation(
                                        null, fileName, span.iStartLine, span.iStartIndex, span.iEndLine,
                                        span.iEndIndex, textLineMarkers[0]);
                                }
                                break;
                            case 3:
                                // Kinds 3 to 7 follow one pattern: wrap the rule in a
                                // severity-specific client, create the marker through the UI
                                // invoker, then give the client its view, file name and marker.
                                // Only the client class and the registered type differ between
                                // them.
                                InformationRule markerInfo = new InformationRule(rule);
                                uiServ.InvokeOnUserInterface(delegate
                                {
                                    int endp = textLines.CreateLineMarker(mi, span.iStartLine, span.iStartIndex, span.iEndLine,
                                    span.iEndIndex, markerInfo, textLineMarkers);
                                });
                                markerInfo.SetTextView(ppView);
                                markerInfo.SetMarkerText(fileName);
                                markerInfo.SetLineMarker(textLineMarkers[0]);
                                break;
                            case 4:
                                WarningRule markerWarn = new WarningRule(rule);
                                uiServ.InvokeOnUserInterface(delegate
                                {
                                    int endp = textLines.CreateLineMarker(mi, span.iStartLine, span.iStartIndex, span.iEndLine,
                                    span.iEndIndex, markerWarn, textLineMarkers);
                                });
                                markerWarn.SetTextView(ppView);
                                markerWarn.SetMarkerText(fileName);
                                markerWarn.SetLineMarker(textLineMarkers[0]);
                                break;
                            case 5:
                                CriticalWarningRule markerCritWarn = new CriticalWarningRule(rule);
                                uiServ.InvokeOnUserInterface(delegate
                                {
                                    int endp = textLines.CreateLineMarker(mi, span.iStartLine, span.iStartIndex, span.iEndLine,
                                    span.iEndIndex, markerCritWarn, textLineMarkers);
                                });
                                markerCritWarn.SetTextView(ppView);
                                markerCritWarn.SetMarkerText(fileName);
                                markerCritWarn.SetLineMarker(textLineMarkers[0]);
                                break;
                            case 6:
                                RuleMarkerClient markerFailed = new RuleMarkerClient(rule);
                                uiServ.InvokeOnUserInterface(delegate
                                {
                                    int endp = textLines.CreateLineMarker(mi, span.iStartLine, span.iStartIndex, span.iEndLine,
                                    span.iEndIndex, markerFailed, textLineMarkers);
                                });
                                markerFailed.SetTextView(ppView);
                                markerFailed.SetMarkerText(fileName);
                                markerFailed.SetLineMarker(textLineMarkers[0]);
                                break;
                            case 7:
                                CriticalErrorRule markerCritError = new CriticalErrorRule(rule);
                                uiServ.InvokeOnUserInterface(delegate
                                {
                                    int endp = textLines.CreateLineMarker(mi, span.iStartLine, span.iStartIndex, span.iEndLine,
                                    span.iEndIndex, markerCritError, textLineMarkers);
                                });
                                markerCritError.SetTextView(ppView);
                                markerCritError.SetMarkerText(fileName);
                                markerCritError.SetLineMarker(textLineMarkers[0]);
                                break;
                            default:
                                break;
                        }
	                }
                    // Every call that finds a buffer subscribes the view, whichever case ran;
                    // SubscribeDocument ignores views that are already present.
                    SubscribeDocument(fileName, ppView);
                    marker = textLineMarkers[0];
                }
            }
            return marker;
        }
        /// <summary>
        /// Turns a kind number into the marker type ID that the text manager registered for that
        /// kind's product GUID. The lookup goes through the package service on every call, with no
        /// caching. Kinds 3 to 7 map to the GUIDs in reverse order (3 to ProductGuid07, 7 to
        /// ProductGuid03), while kinds 1, 2 and 8 use the GUID with their own number.
        /// </summary>
        public override int GetCustomTextMarkerID(int markerIndex)
        {
            int mi = 0;
            Guid guidMarkerType = Guid.Empty;
            switch (markerIndex)
            {
                case 1:
                    guidMarkerType = ProductIdentity.ProductGuid01;
                    break;
                case 2:
                    guidMarkerType = ProductIdentity.ProductGuid02;
                    break;
                case 3:
                    guidMarkerType = ProductIdentity.ProductGuid07;
                    break;
                case 4:
                    guidMarkerType = ProductIdentity.ProductGuid06;
                    break;
                case 5:
                    guidMarkerType = ProductIdentity.ProductGuid05;
                    break;
                case 6:
                    guidMarkerType = ProductIdentity.ProductGuid04;
                    break;
                case 7:
                    guidMarkerType = ProductIdentity.ProductGuid03;
                    break;
                case 8:
                    guidMarkerType = ProductIdentity.ProductGuid08;
                    break;
                // Only kinds 1 to 8 select a product GUID; any other value leaves guidMarkerType
                // as it was before the lookup.
                default:
                    break;
            }
            IPackageService ps = (IPackageService)(IPackageService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(IPackageService));
            IVsTextManager textManager = ps.GetService(typeof(SVsTextManager)) as IVsTextManager;
            int hr = textManager.GetRegisteredMarkerTypeID(ref guidMarkerType, out mi);
            return mi;
        }
        /// <summary>
        /// Lists the markers that EnumMarkers reports for the file's buffer, given the range, type
        /// 0 and the EM_ENTIREBUFFER flag. The view is found by file name through FindTextView. The
        /// result is a new list, which is empty when the enumerator is null or reports no markers.
        /// </summary>
        public ICollection<IVsTextLineMarker> GetMarkers(string fileName, int startLine,
            int startIndex, int endLine, int endIndex)
        {
            ICollection<IVsTextLineMarker> resultMarkers = new List<IVsTextLineMarker>();
            IVsTextView textView = FindTextView(fileName);
            IVsTextLines textLines = null;
            int hr = textView.GetBuffer(out textLines);
            IVsEnumLineMarkers enumLineMarkers;
            hr = textLines.EnumMarkers(startLine, startIndex, endLine,
                endIndex, 0, (uint)ENUMMARKERFLAGS.EM_ENTIREBUFFER, out enumLineMarkers);
            if (enumLineMarkers != null)
            {
                int count = 0;
                hr = enumLineMarkers.GetCount(out count);
                if (count > 0)
                {
                    IVsTextLineMarker marker = null;
                    // Next is called until it yields null, and GetCount is used only to skip the
                    // loop when it reports zero; the other enumeration loops here work the same
                    // way.
                    hr = enumLineMarkers.Next(out marker);
                    while (marker != null)
                    {
                        resultMarkers.Add(marker);
                        hr = enumLineMarkers.Next(out marker);
                    }
                }
            }
            return resultMarkers;
        }

        /// <summary>
        /// Clears the instant review text markers.
        /// </summary>
        public void ClearInstantReviewMarkers()
        {
            // The per-view pass passes false, so only review-kind markers (3 to 8) are removed
            // from each subscribed view and instant markers stay. After that, all adornments are
            // cleared once, asynchronously on the UI thread. Nothing happens when no view is
            // subscribed.
            if (this._processedDocuments != null)
            {
                if (Monitor.TryEnter(this._processedDocuments))
                {
                    try
                    {
                        if (this._processedDocuments != null)
                        {
                            if (this._processedDocuments.Count > 0)
                            {
                                foreach (var item in this._processedDocuments.Keys)
                                {
                                    ClearDocumentMarkers(item, false);
                                }
                                UserInterfaceInvokerService uiServ = (UserInterfaceInvokerService)(UserInterfaceInvokerService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(UserInterfaceInvokerService));
                                // The handler is created on the first call and kept in the static
                                // field, so later calls reuse the same delegate.
                                uiServ.InvokeOnUserInterfaceAsynch(_clearAdornmentsHandler ?? (_clearAdornmentsHandler = new TalreLio.Core.Services.UserInvocationHandler(ClearAdornments)));
                            }
                        }
                    }
                    finally { Monitor.Exit(this._processedDocuments); }
                }
                else
                {
                    UnhandledExceptionManager.LogHandler("ClearInstantReviewTextMarkers-> _processedDocuments lock failed.");
                }
            }
        }

        /// <summary>
        /// Clears the instant review text markers for the specified IVsTextView.
        /// </summary>
        /// <param name="textView">The model view.</param>
        /// <param name="deleteInstantMarkers">if set to <c>true</c> deletes all instant markers.</param>
        public void ClearDocumentMarkers(IVsTextView textView, bool deleteInstantMarkers)
        {
            // Walks every marker in the view's buffer, from position 0,0 to the end of the last
            // line. It removes those whose type is in the review set, and also those in the
            // instant set when deleteInstantMarkers is true. Clear passes true to remove both,
            // while ClearInstantReviewMarkers passes false.
            IVsTextLines textLines = null;
            int hr = textView.GetBuffer(out textLines);
            if (textLines != null)
            {
                int lineCount = 0;
                hr = textLines.GetLineCount(out lineCount);
                int lastIndex = 0;
                hr = textLines.GetLengthOfLine(lineCount - 1, out lastIndex);
                IVsEnumLineMarkers enumLineMarkers;
                hr = textLines.EnumMarkers(0, 0, lineCount - 1, lastIndex, 0, (uint)ENUMMARKERFLAGS.EM_ENTIREBUFFER, out enumLineMarkers);
                if (enumLineMarkers != null)
                {
                    int count = 0;
                    hr = enumLineMarkers.GetCount(out count);
                    if (count > 0)
                    {
                        IVsTextLineMarker marker = null;
                        hr = enumLineMarkers.Next(out marker);
                        while (marker != null)
                        {
                            int markerType = 0;
                            hr = marker.GetType(out markerType);
                            if (this._reviewMarkerTypes.ContainsKey(markerType) || ((deleteInstantMarkers) ? (this._instantMarkerTypes.ContainsKey(markerType)) : false))
                            {
                                // Each removal first unadvises the marker's client and then
                                // invalidates the marker; every removal loop in this service uses
                                // these two steps in this order.
                                int hr2 = marker.UnadviseClient();
                                int hr3 = marker.Invalidate();
                            }
                            hr = enumLineMarkers.Next(out marker);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Clears the review markers in the specified region.
        /// </summary>
        public void RefreshRegion(string fileName, IVsTextView textView, int startLine,
            int startIndex, int endLine, int endIndex)
        {
            // Removes review-kind markers (3 to 8) in the region's lines, then clears the region's
            // adornments and MarkerStore entries. A null view returns at once, without touching
            // adornments or the store.
            if (textView == null)
            {
                return;
            }

            IVsTextLines textLines = null;
            int hr = textView.GetBuffer(out textLines);
            if (textLines != null)
            {
                IVsEnumLineMarkers enumLineMarkers;
                // The enumeration starts at column 0 of startLine rather than at startIndex, while
                // the adornment region and the MarkerStore call below use startIndex.
                hr = textLines.EnumMarkers(startLine, 0, endLine,
                    endIndex, 0, (uint)ENUMMARKERFLAGS.EM_ENTIREBUFFER, out enumLineMarkers);
                if (enumLineMarkers != null)
                {
                    int count = 0;
                    hr = enumLineMarkers.GetCount(out count);
                    if (count > 0)
                    {
                        IVsTextLineMarker marker = null;
                        hr = enumLineMarkers.Next(out marker);
                        while (marker != null)
                        {
                            int markerType = 0;
                            hr = marker.GetType(out markerType);
                            if (this._reviewMarkerTypes.ContainsKey(markerType))
                            {
                                int hr2 = marker.UnadviseClient();
                                int hr3 = marker.Invalidate();
                            }
                            hr = enumLineMarkers.Next(out marker);
                        }
                    }
                }

                IParserService parserService = (IParserService)(IParserService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(IParserService));
                IRegion region = parserService.CreateRegion(
                    startLine, startIndex, -1, endLine, endIndex, -1);
                MarkerAdornmentManager.Instance().ClearRegion(fileName, region);

                MarkerStore.Instance().RemoveMarkers(fileName, startLine + 1, startIndex + 1, endLine + 1, endIndex + 1);
            }
        }

        /// <summary>
        /// Removes all review and instant markers from every subscribed view, unsubscribes each
        /// view, and then empties the dictionary. Any exception thrown inside is caught and
        /// dropped, so callers such as UnloadService never see a failure.
        /// </summary>
        public override void Clear()
        {
            try
            {
                if (this._processedDocuments != null)
                {
                    if (Monitor.TryEnter(this._processedDocuments))
                    {
                        try
                        {
                            if (this._processedDocuments != null)
                            {
                                // OnUnsubscribed removes entries from _processedDocuments, and
                                // changing a Dictionary while enumerating it throws. The pairs are
                                // therefore copied first, and the copy is iterated.
                                IDictionary<IVsTextView, TextLinesListener> documents = new Dictionary<IVsTextView, TextLinesListener>();
                                foreach (var item in this._processedDocuments)
                                {
                                    documents.Add(item.Key, item.Value);
                                }
                                foreach (var item in documents)
                                {
                                    ClearDocumentMarkers(item.Key, true);
                                    // OnUnsubscribed takes the same lock; Monitor is reentrant, so
                                    // this thread's TryEnter there succeeds and the entry is
                                    // removed.
                                    OnUnsubscribed(item.Value, item.Key);
                                }
                                // Also drops any entry that the loop left in place.
                                this._processedDocuments.Clear();
                                documents.Clear();
                            }
                        }
                        finally { Monitor.Exit(this._processedDocuments); }
                    }
                    else
                    {
                        UnhandledExceptionManager.LogHandler("TextMarkerService->Clear-> _processedDocuments lock failed.");
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Removes the markers of the specified type in the span.
        /// </summary>
        public void ReapplyMarkers(string fileName, IVsTextLines textLines, int markerIndex, TextSpan span)
        {
            // Despite its name, this method only removes. For each marker found, it unadvises and
            // invalidates the marker, clears the span's adornments and drops the MarkerStore entry
            // at the span start.
            int numLines = 0;
            int hr = textLines.GetLineCount(out numLines);
            int lastIndex = 0;
            hr = textLines.GetLengthOfLine(numLines - 1, out lastIndex);
            IVsEnumLineMarkers enumLineMarkers;
            // Unlike the other enumerations here, this passes the kind's own registered type ID
            // and no flags. The markers returned are chosen by that type, rather than filtered
            // afterwards with GetType.
            hr = textLines.EnumMarkers(span.iStartLine, span.iStartIndex, span.iEndLine,
                span.iEndIndex, GetCustomTextMarkerID(markerIndex), (uint)0, out enumLineMarkers);
            if (enumLineMarkers != null)
            {
                int count = 0;
                hr = enumLineMarkers.GetCount(out count);
                if (count > 0)
                {
                    IVsTextLineMarker marker = null;
                    hr = enumLineMarkers.Next(out marker);
                    while (marker != null)
                    {
                        int hr2 = marker.UnadviseClient();
                        int hr3 = marker.Invalidate();

                        IParserService parserService = (IParserService)(IParserService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(IParserService));
                        // The adornment region and the store entry depend only on span. With three
                        // markers found, the same region is cleared three times; with none,
                        // nothing is cleared.
                        IRegion region = parserService.CreateRegion(
                            span.iStartLine, span.iStartIndex, -1, span.iEndLine, span.iEndIndex, -1);
                        MarkerAdornmentManager.Instance().ClearRegion(fileName, region);

                        // As in RefreshRegion, MarkerStore takes 1-based positions, so each is
                        // offset by + 1.
                        MarkerStore.Instance().RemoveMarkers(fileName, span.iStartLine + 1, span.iStartIndex + 1);
                        hr = enumLineMarkers.Next(out marker);
                    }
                }
            }
        }
        /// <summary>
        /// Gets the color corresponding to the severity level.
        /// </summary>
        /// <param name="severity">The severity level.</param>
        /// <returns>The color corresponding to the specified severity level.</returns>
        public Color GetSeverityForeground(SeverityLevel severity)
        {
            // Each listed severity returns the HiForeground of its marker type's shared Instance;
            // any other value falls back to red.
            switch (severity)
            {
                case SeverityLevel.CriticalError:
                    return CriticalErrorMarkerType.Instance.HiForeground;
                case SeverityLevel.CriticalWarning:
                    return CriticalWarningMarkerType.Instance.HiForeground;
                case SeverityLevel.Error:
                    return ErrorMarkerType.Instance.HiForeground;
                case SeverityLevel.Information:
                    return InformationMarkerType.Instance.HiForeground;
                case SeverityLevel.Warning:
                    return WarningMarkerType.Instance.HiForeground;
                default:
                    return Color.Red;
            }
        }

        /// <summary>
        /// Gets the background color corresponding to the severity level.
        /// </summary>
        /// <param name="severity">The severity level.</param>
        /// <returns>The color corresponding to the specified severity level.</returns>
        public System.Drawing.Color GetSeverityBackground(SeverityLevel severity)
        {
            // The background comes from the style that MarkerStyleProvider returns for the
            // severity. It is stored as a Win32 color value, which ColorTranslator.FromWin32 reads
            // in COLORREF byte order, with red in the low byte.
            MarkerStyleProvider.MarkerStyle el =
                MarkerStyleProvider.Instance().GetStyle(severity);
            return System.Drawing.ColorTranslator.FromWin32(el.Win32BackColor);
        }

        /// <summary>
        /// Removes a view's entry and stops receiving the listener's notifications.
        /// SubscribeDocument hooks it to each listener, and Clear also calls it directly.
        /// </summary>
        private void OnUnsubscribed(TextLinesListener mgr, IVsTextView view)
        {
            if (this._processedDocuments != null)
            {
                if (Monitor.TryEnter(this._processedDocuments))
                {
                    try
                    {
                        if (this._processedDocuments != null)
                        {
                            // A new delegate over the same instance method compares equal to the
                            // one added in SubscribeDocument, so this removes that registration.
                            mgr.RemoveLinesChanged(new TextViewCreatedHandler(OnUnsubscribed));
                            if (this._processedDocuments.ContainsKey(view))
                            {
                                bool removed = this._processedDocuments.Remove(view);
					        }
					    }
                    }
                    finally { Monitor.Exit(this._processedDocuments); }
                }
                else
                {
                    UnhandledExceptionManager.LogHandler("OnUnsubscribed-> _processedDocuments lock failed.");
                }
            }
        }

        /// <summary>
        /// Must run before the clearing methods are used, since they recognise marker kinds only
        /// through these two sets. Dictionary.Add throws on a duplicate key, so a second call on
        /// the same instance, or two kinds that resolve to the same type ID, throws here.
        /// </summary>
        public override void InitializeService()
        {
            // Kinds 1 and 2 form the instant set.
            this._instantMarkerTypes.Add(GetCustomTextMarkerID(1), null);
            this._instantMarkerTypes.Add(GetCustomTextMarkerID(2), null);
            // Kinds 3 to 7 form the review set; the StyleCop kind 8 is added to the same set
            // below, so review clearing removes StyleCop markers too.
            this._reviewMarkerTypes.Add(GetCustomTextMarkerID(3), null);
            this._reviewMarkerTypes.Add(GetCustomTextMarkerID(4), null);
            this._reviewMarkerTypes.Add(GetCustomTextMarkerID(5), null);
            this._reviewMarkerTypes.Add(GetCustomTextMarkerID(6), null);
            this._reviewMarkerTypes.Add(GetCustomTextMarkerID(7), null);

            // Register StyleCop text marker.
            this._reviewMarkerTypes.Add(GetCustomTextMarkerID(8), null);
        }

        /// <summary>
        /// After Clear, the dictionary reference is set to null. From then on, subscribing and the
        /// per-view clearing do nothing, and marker creation still runs but no longer records
        /// views.
        /// </summary>
        public override void UnloadService()
        {
            this.Clear();
            this._processedDocuments = null;
        }

        /// <summary>
        /// Clears the instant review markers in the specified region.
        /// </summary>
        private void ClearInstantMarkers(string fileName, IVsTextView textView,
            int startLine, int startIndex, int endLine, int endIndex)
        {
            // Removes only instant-kind markers (1 and 2) from the given range of the view's
            // buffer; CreateTextMarker calls it before placing any review-kind marker. A null view
            // or a missing buffer makes it return with nothing removed.
            if (textView == null)
            {
                return;
            }

            IVsTextLines textLines = null;
            int hr = textView.GetBuffer(out textLines);
            if (textLines != null)
            {
                IVsEnumLineMarkers enumLineMarkers;
                hr = textLines.EnumMarkers(startLine, startIndex, endLine,
                    endIndex, 0, (uint)ENUMMARKERFLAGS.EM_ENTIREBUFFER, out enumLineMarkers);
                if (enumLineMarkers != null)
                {
                    int count = 0;
                    hr = enumLineMarkers.GetCount(out count);
                    if (count > 0)
                    {
                        IVsTextLineMarker marker = null;
                        hr = enumLineMarkers.Next(out marker);
                        while (marker != null)
                        {
                            int markerType = 0;
                            hr = marker.GetType(out markerType);
                            if (this._instantMarkerTypes.ContainsKey(markerType))
                            {
                                int hr2 = marker.UnadviseClient();
                                int hr3 = marker.Invalidate();
                            }
                            hr = enumLineMarkers.Next(out marker);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets a <see cref="IVsTextView"/> object corresponding to the fileName.
        /// </summary>
        /// <param name="fileName">The fileName.</param>
        /// <returns>A <see cref="IVsTextView"/> object corresponding to the fileName.</returns>
        internal static IVsTextView FindTextView(string fileName)
        {
            // Finds the document in the running document table by file name, then the window frame
            // that holds it, then the text view in that frame. RDT_NoLock asks the lookup to take
            // no lock on the document. Null is returned when the item ID is 0 or no frame is
            // found.
            IPackageService ps = (IPackageService)(IPackageService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(IPackageService));
            IVsRunningDocumentTable runningDocumentTable = (IVsRunningDocumentTable)ps.GetService(typeof(SVsRunningDocumentTable));
            IVsHierarchy vsHierarchy;
            uint pitemid;
            IntPtr ppunkDocData;
            uint cookie;
            int retVal = runningDocumentTable.FindAndLockDocument((uint)_VSRDTFLAGS.RDT_NoLock, fileName, out vsHierarchy, out pitemid, out ppunkDocData, out cookie);
            // A zero item ID is treated as "not found"; it is the only result of the lookup that
            // is checked.
            if (pitemid > 0)
            {
                IVsWindowFrame frame = DocumentWindowResolver.GetWindowFrame(cookie);
                if (frame != null)
                {
                    return DocumentWindowResolver.FindViewInFrame(frame);
                }
            }
            return null;
        }
        /// <summary>
        /// Static so that it can back the cached static handler; it clears all adornments that
        /// MarkerAdornmentManager holds.
        /// </summary>
        private static void ClearAdornments()
        {
            MarkerAdornmentManager.Instance().ClearAll();
        }
        #endregion
    }
}
