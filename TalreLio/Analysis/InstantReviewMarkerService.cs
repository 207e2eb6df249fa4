/*
 * Places, finds and removes rule text markers in Visual Studio editor buffers, and keeps one
 * change listener for each view that has received a marker. AddTextMarkerWithRule turns a marker
 * index into a registered marker type. For the higher indexes it first clears dot-line markers in
 * the same span, then creates the marker on the user interface thread through a small callback
 * object, and finally subscribes the view. Subscribed views live in _processedDocuments, each
 * paired with a TextLinesEventHandler. Every method that changes that dictionary takes its monitor
 * with TryEnter and only logs when the lock is busy. The two type-ID sets filled by
 * InitializeService decide which markers the clear methods remove, so InitializeService must run
 * before any clearing has an effect.
 */
using System.Collections.Generic;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;
using TalreLio.CodeItRight.Markers;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using System.Drawing;

namespace Analysis
{
    internal sealed class InstantReviewMarkerService : TalreLio.Core.Services.TextMarkerService
    {
        /// <summary>
        /// Contains all subscribed documents.
        /// </summary>
        private IDictionary<IVsTextView, TextLinesEventHandler> _processedDocuments = new Dictionary<IVsTextView, TextLinesEventHandler>();

        /// <summary>
        /// Contains all boldMarkerIds.
        /// </summary>
        private IDictionary<int, string> _boldMarkerIds = new Dictionary<int, string>();

        /// <summary>
        /// Contains all DotLineMarkerIds.
        /// </summary>
        private IDictionary<int, string> _dotLineMarkerIds = new Dictionary<int, string>();

        public InstantReviewMarkerService()
        {
        }

        /// <summary>
        /// Gets the list of subscribed files.
        /// </summary>
        /// <returns>A list containing all subscribed documents.</returns>
        public IDictionary<IVsTextView, TextLinesEventHandler> GetProcessedDocuments()
        {
            // Returns the field itself, so changes a caller makes show up here; a caller changing
            // it must take the same monitor to stay in step with the methods below.
            return _processedDocuments;
        }

        /// <summary>
        /// Advises all subscribed documents whose text view is not open.
        /// </summary>
        public override void SubscribeDocuments()
        {
            // The field is null after UnloadService; checking first avoids passing null to
            // Monitor, which throws on a null object.
            if (_processedDocuments != null)
            {
                // TryEnter without a timeout returns at once, so when another thread holds the
                // dictionary this pass is skipped and logged rather than waited for.
                if (System.Threading.Monitor.TryEnter(_processedDocuments))
                {
                    try
                    {
                        // Checked again under the lock because UnloadService may null the field
                        // between the first check and taking the lock; the same double check
                        // appears in the other guarded methods.
                        if (_processedDocuments != null)
                        {
                            foreach (KeyValuePair<IVsTextView, TextLinesEventHandler> entry in _processedDocuments)
                            {
                                TextLinesEventHandler documentHandler = entry.Value;
                                // Handlers that report an open view are left alone, so each open
                                // view keeps a single advise; only closed ones are advised again
                                // with their stored view.
                                if (!documentHandler.IsTextViewOpen)
                                {
                                    documentHandler.AdviseTextView(entry.Key);
                                }
                            }
                        }
                    }
                    finally
                    {
                        System.Threading.Monitor.Exit(_processedDocuments);
                    }
                }
                else
                {
                    UnhandledExceptionManager.LogHandler("SubscribeDocuments-> _processedDocuments lock failed.");
                }
            }
        }

        /// <summary>
        /// Unsubscribes a document from listening to changes.
        /// </summary>
        /// <param name="vsTextView">
        /// The <see cref="IVsTextView"/> view of the document to unsubscribe.
        /// </param>
        public override void UnsubscribeDocument(IVsTextView vsTextView)
        {
            if (_processedDocuments != null)
            {
                if (System.Threading.Monitor.TryEnter(_processedDocuments))
                {
                    try
                    {
                        if (_processedDocuments != null)
                        {
                            // Views never subscribed are ignored. The entry is not removed here;
                            // removal happens in OnUnsubscribed, which is the handler's
                            // RegionsFlushed subscriber and is also called from Clear.
                            if (_processedDocuments.ContainsKey(vsTextView))
                            {
                                TextLinesEventHandler documentHandler = _processedDocuments[vsTextView];
                                IVsTextLines textLines = null;
                                if (vsTextView != null)
                                {
                                    // The handler is unadvised through the view's buffer, so when
                                    // the view returns no buffer UnadviseTextView is not called at
                                    // all.
                                    vsTextView.GetBuffer(out textLines);
                                    if (textLines != null)
                                    {
                                        documentHandler.UnadviseTextView(textLines);
                                    }
                                }
                            }
                        }
                    }
                    finally
                    {
                        System.Threading.Monitor.Exit(_processedDocuments);
                    }
                }
                else
                {
                    UnhandledExceptionManager.LogHandler("UnsubscribeDocument-> _processedDocuments lock failed.");
                }
            }
        }

        /// <summary>
        /// Registers a document to start listening to changes.
        /// </summary>
        /// <param name="filePath">The path of the document to register.</param>
        /// <param name="vsTextView">
        /// The <see cref="IVsTextView"/> handle of the document to register.
        /// </param>
        public void SubscribeDocument(string filePath, IVsTextView vsTextView)
        {
            if (_processedDocuments != null)
            {
                // When the lock is busy the view is not subscribed and only a log entry remains; a
                // later marker on the same view subscribes it then.
                if (System.Threading.Monitor.TryEnter(_processedDocuments))
                {
                    try
                    {
                        if (_processedDocuments != null)
                        {
                            // A view already in the dictionary keeps its first handler and file
                            // path, so repeated markers on one view add no listeners.
                            if (!_processedDocuments.ContainsKey(vsTextView))
                            {
                                // The RegionsFlushed handler is attached and the entry stored
                                // before advising, so OnUnsubscribed can find and remove the entry
                                // whenever the handler raises that event.
                                TextLinesEventHandler documentHandler = new TextLinesEventHandler(filePath);
                                documentHandler.RegionsFlushed += new TextViewHandler(OnUnsubscribed);
                                _processedDocuments.Add(vsTextView, documentHandler);
                                documentHandler.AdviseTextView(vsTextView);
                            }
                        }
                    }
                    finally
                    {
                        System.Threading.Monitor.Exit(_processedDocuments);
                    }
                }
                else
                {
                    UnhandledExceptionManager.LogHandler("SubscribeDocument-> _processedDocuments lock failed.");
                }
            }
        }

        /// <summary>
        /// Adds a marker for a given index to a specified <see cref="IVsTextView"/>.
        /// </summary>
        /// <param name="fileName">The filename of the document.</param>
        /// <param name="ppView">
        /// The <see cref="IVsTextView"/> the marker should be applied to.
        /// </param>
        /// <param name="span">The span the marker should be applied to.</param>
        /// <param name="markerIndex">The marker index that should be applied.</param>
        public override void AddTextMarker(string fileName, IVsTextView ppView, TextSpan span, int markerIndex)
        {
            // A null rule makes isStyleCopRule false, so the index passed in is used as given; the
            // created marker is not handed back to the caller.
            AddTextMarkerWithRule(fileName, ppView, span, markerIndex, null);
        }

        /// <summary>
        /// Returns the created marker, or null when the view is null or has no buffer. StyleCop
        /// rules are forced to index 8, and indexes 1 to 7 go through RuleMarkerCallback. Any other
        /// non-StyleCop index creates nothing, leaves holder.markers[0] null, and still subscribes
        /// the view.
        /// </summary>
        public IVsTextLineMarker AddTextMarkerWithRule(string fileName, IVsTextView vsTextView, TextSpan span, int markerIndex, IRule rule)
        {
            IVsTextLineMarker lineMarker;
            UserInterfaceInvokerService invoker;
            bool isStyleCopRule;
            StyleCopMarkerCallback styleCopCallback;
            RuleMarkerCallback ruleCallback;
            MarkerHolder holder;
            // SpanContext carries the view, its buffer and the span into the callback object that
            // the invoker runs on the user interface thread.
            SpanContext context = new SpanContext();
            context.textView = vsTextView;
            context.span = span;
            lineMarker = null;
            context.textLines = null;
            // With a null view or a view without a buffer, nothing is created or subscribed.
            if (context.textView != null)
            {
                context.textView.GetBuffer(out context.textLines);
                if (context.textLines != null)
                {
                    holder = new MarkerHolder();
                    // The invoker runs the Show methods below on the user interface thread, which
                    // is where CreateLineMarker is called.
                    invoker =
                        (UserInterfaceInvokerService)
                        ServiceManager.Services.GetService(typeof (UserInterfaceInvokerService));
                    IPackageService packageService =
                        (IPackageService)
                        ServiceManager.Services.GetService(typeof (IPackageService));
                    isStyleCopRule = false;
                    if (rule != null)
                    {
                        isStyleCopRule = rule.IsStyleCopRule;
                    }

                    // StyleCop rules always use index 8, whatever the caller passed; its type ID
                    // is in the bold set.
                    if (isStyleCopRule)
                    {
                        markerIndex = 8;
                    }

                    // Example: index 3 selects VersionInfo.GuidResultsGrid, and
                    // GetCustomTextMarkerID returns the type ID the text manager registered for
                    // that GUID.
                    holder.markerId = GetCustomTextMarkerID(markerIndex);
                    // A one-slot array, because CreateLineMarker returns the new marker through an
                    // array argument; the Show methods fill slot 0.
                    holder.markers = new IVsTextLineMarker[1];
                    // Indexes 3 to 8 are the bold types, so adding one first removes dot-line
                    // markers (indexes 1 and 2) inside the same span. Adding a dot-line marker
                    // leaves existing markers in place.
                    if (markerIndex > 2)
                    {
                        ClearDotLineMarkers(
                            fileName,
                            context.textView,
                            context.span.iStartLine,
                            context.span.iStartIndex,
                            context.span.iEndLine,
                            context.span.iEndIndex);
                    }

                    if (isStyleCopRule)
                    {
                        styleCopCallback = new StyleCopMarkerCallback();
                        styleCopCallback.holder = holder;
                        styleCopCallback.context = context;
                        styleCopCallback.ruleWrapper = new RuleAdapterA(rule);
                        // Slot 0 is read right after the invoke, so the wrapper receives the new
                        // marker only if ShowStyleCopMarker has run by the time
                        // InvokeOnUserInterface returns.
                        invoker.InvokeOnUserInterface(new UserInvocationHandler(styleCopCallback.ShowStyleCopMarker));
                        styleCopCallback.ruleWrapper.SetTextView(context.textView);
                        styleCopCallback.ruleWrapper.SetMarkerText(fileName);
                        styleCopCallback.ruleWrapper.SetLineMarker(holder.markers[0]);
                    }
                    else
                    {
                        ruleCallback = new RuleMarkerCallback();
                        ruleCallback.holder = holder;
                        ruleCallback.context = context;
                        // Each case pairs one index with one client type. The client is built
                        // before the invoke because CreateLineMarker receives it as the marker's
                        // client.
                        switch (markerIndex)
                        {
                            case 1:
                                // Index 1 is the only case where the callback itself hands the
                                // view and marker to the client, right after creating the marker
                                // and on the same thread.
                                ruleCallback.textMarkerClient = new Singletons.CustomMarker1Client(rule, fileName);
                                invoker.InvokeOnUserInterface(new UserInvocationHandler(ruleCallback.ShowFirstStyleMarker));
                                break;
                            case 2:
                                // Index 2 gets the view and marker after the invoke but, unlike
                                // indexes 3 to 7, no SetMarkerText call.
                                ruleCallback.customMarkerClient = new Singletons.CustomMarker2Client(rule, fileName);
                                invoker.InvokeOnUserInterface(new UserInvocationHandler(ruleCallback.ShowSecondStyleMarker));
                                ruleCallback.customMarkerClient.SetTextView(context.textView);
                                ruleCallback.customMarkerClient.SetLineMarker(holder.markers[0]);
                                break;
                            case 3:
                                ruleCallback.ruleMarkerClientTwo = new RuleMarkerClientTwo(rule);
                                invoker.InvokeOnUserInterface(new UserInvocationHandler(ruleCallback.ShowThirdMarker));
                                ruleCallback.ruleMarkerClientTwo.SetTextView(context.textView);
                                ruleCallback.ruleMarkerClientTwo.SetMarkerText(fileName);
                                ruleCallback.ruleMarkerClientTwo.SetLineMarker(holder.markers[0]);
                                break;
                            case 4:
                                ruleCallback.ruleAdapterB = new RuleAdapterB(rule);
                                invoker.InvokeOnUserInterface(new UserInvocationHandler(ruleCallback.ShowFourthMarker));
                                ruleCallback.ruleAdapterB.SetTextView(context.textView);
                                ruleCallback.ruleAdapterB.SetMarkerText(fileName);
                                ruleCallback.ruleAdapterB.SetLineMarker(holder.markers[0]);
                                break;
                            case 5:
                                ruleCallback.alternateMarkerClient = new AlternateMarkerClient(rule);
                                invoker.InvokeOnUserInterface(new UserInvocationHandler(ruleCallback.ShowFifthMarker));
                                ruleCallback.alternateMarkerClient.SetTextView(context.textView);
                                ruleCallback.alternateMarkerClient.SetMarkerText(fileName);
                                ruleCallback.alternateMarkerClient.SetLineMarker(holder.markers[0]);
                                break;
                            case 6:
                                ruleCallback.ruleMarkerClientOne = new RuleMarkerClientOne(rule);
                                invoker.InvokeOnUserInterface(new UserInvocationHandler(ruleCallback.ShowSixthMarker));
                                ruleCallback.ruleMarkerClientOne.SetTextView(context.textView);
                                ruleCallback.ruleMarkerClientOne.SetMarkerText(fileName);
                                ruleCallback.ruleMarkerClientOne.SetLineMarker(holder.markers[0]);
                                break;
                            case 7:
                                ruleCallback.defaultMarkerClient = new DefaultMarkerClient(rule);
                                invoker.InvokeOnUserInterface(new UserInvocationHandler(ruleCallback.ShowDefaultMarker));
                                ruleCallback.defaultMarkerClient.SetTextView(context.textView);
                                ruleCallback.defaultMarkerClient.SetMarkerText(fileName);
                                ruleCallback.defaultMarkerClient.SetLineMarker(holder.markers[0]);
                                break;
                        }
                    }

                    // Subscribing after placing the marker is cheap for repeated markers, since
                    // SubscribeDocument ignores views already in the dictionary.
                    SubscribeDocument(fileName, context.textView);
                    // Whatever slot 0 holds after the invoke is returned; it stays null when no
                    // case matched.
                    lineMarker = holder.markers[0];
                }
            }

            return lineMarker;
        }

        /// <summary>
        /// Gets the custom text marker id for a given markerIndex.
        /// </summary>
        /// <param name="markerIndex">The markerIndex (custom text marker id).</param>
        /// <returns>The custom text marker id corresponding to the given markerIndex.</returns>
        public override int GetCustomTextMarkerID(int markerIndex)
        {
            int markerTypeId = default(int);
            // Indexes 1 to 8 each select one GUID from VersionInfo; any other index leaves
            // markerGuid as initialised and passes it on unchanged.
            System.Guid markerGuid = System.Guid.Empty;
            if (markerIndex == 1)
            {
                markerGuid = VersionInfo.GuidCommandSet;
            }
            else if (markerIndex == 2)
            {
                markerGuid = VersionInfo.GuidToolWindow;
            }
            else if (markerIndex == 3)
            {
                markerGuid = VersionInfo.GuidResultsGrid;
            }
            else if (markerIndex == 4)
            {
                markerGuid = VersionInfo.GuidSettingsStore;
            }
            else if (markerIndex == 5)
            {
                markerGuid = VersionInfo.GuidEventSink;
            }
            else if (markerIndex == 6)
            {
                markerGuid = VersionInfo.GuidReportPage;
            }
            else if (markerIndex == 7)
            {
                markerGuid = VersionInfo.GuidOptionsPage;
            }
            else if (markerIndex == 8)
            {
                markerGuid = VersionInfo.GuidStatusBar;
            }

            // The text manager is resolved through the package service on every call, and the
            // registered ID for the chosen GUID is read from it each time rather than stored.
            IPackageService packageService =
                (IPackageService)
                ServiceManager.Services.GetService(typeof (IPackageService));
            IVsTextManager textManager =
                packageService.GetService(typeof (SVsTextManager)) as IVsTextManager;
            textManager.GetRegisteredMarkerTypeID(ref markerGuid, out markerTypeId);
            return markerTypeId;
        }

        /// <summary>
        /// Gets a list of IVsTextLineMarker for a given TextSpan and documentPath.
        /// </summary>
        /// <param name="documentPath">The spans document path.</param>
        /// <param name="iStartLine">The span start line.</param>
        /// <param name="iStartIndex">the span start line index</param>
        /// <param name="iEndLine">the spans end line</param>
        /// <param name="iEndIndex">the spans end line index.</param>
        /// <returns>
        /// A list of IVsTextLineMarker that are found in the given text span.
        /// </returns>
        public ICollection<IVsTextLineMarker> GetLineMarkers(string documentPath, int iStartLine, int iStartIndex, int iEndLine, int iEndIndex)
        {
            // Every path returns this list, so callers get an empty collection, never null, when
            // the document has no open view or no markers match.
            ICollection<IVsTextLineMarker> markers = new List<IVsTextLineMarker>();
            IVsTextView textView = GetOpenTextView(documentPath);
            if (textView == null)
            {
                return markers;
            }

            IVsTextLines textLines = null;
            textView.GetBuffer(out textLines);
            IVsEnumLineMarkers enumMarkers = default(IVsEnumLineMarkers);
            // Type 0 with EM_ALLTYPES enumerates markers of every type that overlap the span, not
            // only the types this service creates.
            textLines.EnumMarkers(iStartLine, iStartIndex, iEndLine, iEndIndex, 0, (uint) ENUMMARKERFLAGS.EM_ALLTYPES, out enumMarkers);
            int count;
            IVsTextLineMarker marker = default(IVsTextLineMarker);
            if (enumMarkers != null)
            {
                count = 0;
                enumMarkers.GetCount(out count);
                // Markers are pulled with Next until it yields null; the count only decides
                // whether the loop starts.
                if (count > 0)
                {
                    enumMarkers.Next(out marker);
                    while (marker != null)
                    {
                        markers.Add(marker);
                        enumMarkers.Next(out marker);
                    }
                }
            }

            return markers;
        }

        /// <summary>
        /// Clears the instant review text markers of all subscribed documents.
        /// </summary>
        public void ClearInstantReviewTextMarkers()
        {
            if (_processedDocuments != null)
            {
                if (System.Threading.Monitor.TryEnter(_processedDocuments))
                {
                    try
                    {
                        if (_processedDocuments != null)
                        {
                            if (_processedDocuments.Count > 0)
                            {
                                foreach (IVsTextView textView in _processedDocuments.Keys)
                                {
                                    // Passing false removes only bold markers (indexes 3 to 8);
                                    // dot-line markers and all subscriptions stay.
                                    ClearDocumentMarkers(textView, false);
                                }
                            }
                        }
                    }
                    finally
                    {
                        System.Threading.Monitor.Exit(_processedDocuments);
                    }
                }
                else
                {
                    UnhandledExceptionManager.LogHandler(
                        "ClearInstantReviewTextMarkers-> _processedDocuments lock failed.");
                }
            }
        }

        /// <summary>
        /// Clears the instant review text markers of a view.
        /// </summary>
        /// <param name="view">The view to clear the instant review text markers of.</param>
        /// <param name="clearDotLineMarkers">Clear the dot line markers as well.</param>
        public void ClearDocumentMarkers(IVsTextView view, bool clearDotLineMarkers)
        {
            IVsTextLines textLines = null;
            // The view must be non-null here, unlike CollectSpanMarkers and ClearDotLineMarkers,
            // which return early on null.
            view.GetBuffer(out textLines);
            int lineCount = default(int), lastLineLength = default(int);
            IVsEnumLineMarkers enumMarkers = default(IVsEnumLineMarkers);
            int count;
            IVsTextLineMarker marker = default(IVsTextLineMarker);
            int markerType = default(int);
            if (textLines != null)
            {
                textLines.GetLineCount(out lineCount);
                // The span covers the whole buffer, from (0,0) to the end of the last line.
                // Example: 10 lines with a last line of 5 characters give the span (0,0)-(9,5).
                textLines.GetLengthOfLine(lineCount - 1, out lastLineLength);
                textLines.EnumMarkers(0, 0, lineCount - 1, lastLineLength, 0, (uint) ENUMMARKERFLAGS.EM_ALLTYPES, out enumMarkers);
                if (enumMarkers != null)
                {
                    count = 0;
                    enumMarkers.GetCount(out count);
                    if (count > 0)
                    {
                        enumMarkers.Next(out marker);
                        while (marker != null)
                        {
                            marker.GetType(out markerType);
                            // Bold markers always go; dot-line markers go only when
                            // clearDotLineMarkers is true. Markers of any other type are left.
                            if (
                                _boldMarkerIds.ContainsKey(markerType)
                                || (clearDotLineMarkers
                                    && _dotLineMarkerIds.ContainsKey(markerType)))
                            {
                                // UnadviseClient detaches the marker's client before Invalidate
                                // removes the marker from the buffer; the same pair is used in
                                // every clear method.
                                marker.UnadviseClient();
                                marker.Invalidate();
                            }

                            enumMarkers.Next(out marker);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Clears the bold text markers from the start of the span's first line to the span's end.
        /// </summary>
        /// <param name="filePath">the file path of the document.</param>
        /// <param name="vsTextView">The IVsTextView of the document.</param>
        /// <param name="iStartLine">The spans start line.</param>
        /// <param name="iStartIndex">The spans start line index.</param>
        /// <param name="iEndLine">the spans end line.</param>
        /// <param name="iEndIndex">The spans end line index.</param>
        public void CollectSpanMarkers(string filePath, IVsTextView vsTextView, int iStartLine, int iStartIndex, int iEndLine, int iEndIndex)
        {
            if (vsTextView == null)
            {
                return;
            }

            IVsTextLines textLines = null;
            vsTextView.GetBuffer(out textLines);
            IVsEnumLineMarkers enumMarkers = default(IVsEnumLineMarkers);
            int count;
            IVsTextLineMarker marker = default(IVsTextLineMarker);
            int markerType = default(int);
            if (textLines != null)
            {
                // Starts at column 0 of iStartLine, not at iStartIndex, so bold markers earlier on
                // the start line go too. Example: span (4,12)-(6,3) enumerates (4,0)-(6,3).
                textLines.EnumMarkers(iStartLine, 0, iEndLine, iEndIndex, 0, (uint) ENUMMARKERFLAGS.EM_ALLTYPES, out enumMarkers);
                if (enumMarkers != null)
                {
                    count = 0;
                    enumMarkers.GetCount(out count);
                    if (count > 0)
                    {
                        enumMarkers.Next(out marker);
                        while (marker != null)
                        {
                            marker.GetType(out markerType);

                            // Only bold types are removed; dot-line markers in the span stay.
                            if (_boldMarkerIds.ContainsKey(markerType))
                            {
                                marker.UnadviseClient();
                                marker.Invalidate();
                            }

                            enumMarkers.Next(out marker);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Clears all startup and subscribed documents.
        /// </summary>
        public override void Clear()
        {
            // Any exception is swallowed, so UnloadService always goes on to null the dictionary
            // after calling Clear.
            try
            {
                if (_processedDocuments != null)
                {
                    if (System.Threading.Monitor.TryEnter(_processedDocuments))
                    {
                        try
                        {
                            if (_processedDocuments != null)
                            {
                                // Entries are copied first because OnUnsubscribed removes from
                                // _processedDocuments, and changing a Dictionary while enumerating
                                // it throws.
                                IDictionary<IVsTextView, TextLinesEventHandler> documents =
                                    new Dictionary<IVsTextView, TextLinesEventHandler>();
                                foreach (KeyValuePair<IVsTextView, TextLinesEventHandler> entry in _processedDocuments)
                                {
                                    documents.Add(entry.Key, entry.Value);
                                }

                                foreach (KeyValuePair<IVsTextView, TextLinesEventHandler> entry in documents)
                                {
                                    ClearDocumentMarkers(entry.Key, true);
                                    // OnUnsubscribed takes the same monitor again; Monitor is
                                    // reentrant for the owning thread, so its TryEnter succeeds.
                                    // Handlers are detached from RegionsFlushed and dropped, but
                                    // not unadvised from their buffers here.
                                    OnUnsubscribed(entry.Value, entry.Key);
                                }

                                // The loop already removed the entries through OnUnsubscribed;
                                // this clears anything still left.
                                _processedDocuments.Clear();
                                documents.Clear();
                            }
                        }
                        finally
                        {
                            System.Threading.Monitor.Exit(_processedDocuments);
                        }
                    }
                    else
                    {
                        UnhandledExceptionManager.LogHandler(
                            "TextMarkerService->Clear-> _processedDocuments lock failed.");
                    }
                }
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Clears the markers of the given type in the given <see cref="TextSpan"/>.
        /// </summary>
        /// <param name="documentPath">The documents path of the document.</param>
        /// <param name="textLines">The <see cref="IVsTextLines"/> handle of the document.</param>
        /// <param name="markerType">The markerType to clear.</param>
        /// <param name="textSpan">The <see cref="TextSpan"/> to clear.</param>
        public void CollectMarkersForSpan(string documentPath, IVsTextLines textLines, int markerType, TextSpan textSpan)
        {
            int lineCount = default(int);
            textLines.GetLineCount(out lineCount);
            int lastLineLength = default(int);
            textLines.GetLengthOfLine(lineCount - 1, out lastLineLength);
            IVsEnumLineMarkers enumMarkers = default(IVsEnumLineMarkers);
            // Unlike the other clear methods, this one asks the buffer only for markers of one
            // type. markerType is a marker index, converted here to its registered type ID, and
            // every marker of that type in the span is removed whatever its client.
            textLines.EnumMarkers(textSpan.iStartLine, textSpan.iStartIndex, textSpan.iEndLine, textSpan.iEndIndex, GetCustomTextMarkerID(markerType), (uint) ENUMMARKERFLAGS.EM_DEFAULT, out enumMarkers);
            int count;
            IVsTextLineMarker marker = default(IVsTextLineMarker);

            // Remove the textmarker
            if (enumMarkers != null)
            {
                count = 0;
                enumMarkers.GetCount(out count);
                if (count > 0)
                {
                    enumMarkers.Next(out marker);
                    while (marker != null)
                    {
                        marker.UnadviseClient();
                        marker.Invalidate();
                        enumMarkers.Next(out marker);
                    }
                }
            }
        }

        /// <summary>
        /// Converts a SeverityLevel to a color for the markerIndex foreground.
        /// </summary>
        /// <param name="level">The severity level of the rule.</param>
        /// <returns>The appropriate foreground color for the marker.</returns>
        public System.Drawing.Color GetSeverityForeground(SeverityLevel level)
        {
            switch (level)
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
                    // Any other level gets plain red rather than a marker type's colour.
                    return Color.Red;
            }
        }

        /// <summary>
        /// Converts a SeverityLevel to a color for the markerIndex background.
        /// </summary>
        /// <param name="level">The severity level of the rule.</param>
        /// <returns>The appropriate background for the marker.</returns>
        public System.Drawing.Color GetSeverityBackground(SeverityLevel level)
        {
            switch (level)
            {
                case SeverityLevel.CriticalError:
                    return CriticalErrorMarkerType.Instance.HiBackground;
                case SeverityLevel.CriticalWarning:
                    return CriticalWarningMarkerType.Instance.HiBackground;
                case SeverityLevel.Error:
                    return ErrorMarkerType.Instance.HiBackground;
                case SeverityLevel.Information:
                    return InformationMarkerType.Instance.HiBackground;
                case SeverityLevel.Warning:
                    return WarningMarkerType.Instance.HiBackground;
                default:
                    // Any other level gets Color.Empty, unlike the red default used for the
                    // foreground.
                    return Color.Empty;
            }
        }

        /// <summary>
        /// Stops listening to the given document data and removes its view from the local dictionary.
        /// </summary>
        /// <param name="documentData">The document data to detach.</param>
        /// <param name="ppView">The view to unsubscribe.</param>
        private void OnUnsubscribed(TextLinesEventHandler documentData, IVsTextView ppView)
        {
            if (_processedDocuments != null)
            {
                // From Clear this runs while the same thread already holds the monitor, so
                // TryEnter succeeds. When another thread holds the lock, this only logs, and the
                // entry and event subscription stay.
                if (System.Threading.Monitor.TryEnter(_processedDocuments))
                {
                    try
                    {
                        if (_processedDocuments != null)
                        {
                            // Removing through a new delegate works because delegates compare by
                            // target and method, so this detaches the handler added in
                            // SubscribeDocument.
                            documentData.RegionsFlushed -= new TextViewHandler(OnUnsubscribed);
                            // A view that is no longer in the dictionary is ignored, so a repeated
                            // call for the same view changes nothing.
                            if (_processedDocuments.ContainsKey(ppView))
                            {
                                _processedDocuments.Remove(ppView);
                            }
                        }
                    }
                    finally
                    {
                        System.Threading.Monitor.Exit(_processedDocuments);
                    }
                }
                else
                {
                    UnhandledExceptionManager.LogHandler("OnUnsubscribed-> _processedDocuments lock failed.");
                }
            }
        }

        /// <summary>
        /// Initializes the created TextMarkerService.
        /// </summary>
        public override void InitializeService()
        {
            // The indexer adds or overwrites, so calling this more than once raises no
            // duplicate-key error. Indexes 1 and 2 form the dot-line set, and 3 to 8 the bold set.
            _dotLineMarkerIds[GetCustomTextMarkerID(1)] = null;
            _dotLineMarkerIds[GetCustomTextMarkerID(2)] = null;
            _boldMarkerIds[GetCustomTextMarkerID(3)] = null;
            _boldMarkerIds[GetCustomTextMarkerID(4)] = null;
            _boldMarkerIds[GetCustomTextMarkerID(5)] = null;
            _boldMarkerIds[GetCustomTextMarkerID(6)] = null;
            _boldMarkerIds[GetCustomTextMarkerID(7)] = null;
            _boldMarkerIds[GetCustomTextMarkerID(8)] = null;
        }

        /// <summary>
        /// Clears the service and releases the subscribed documents.
        /// </summary>
        public override void UnloadService()
        {
            // Clear swallows its own exceptions, so the field below is always nulled. After that,
            // the methods that check the field return without work.
            Clear();
            _processedDocuments = null;
        }

        /// <summary>
        /// Clears the dot line markers in the given text span.
        /// </summary>
        /// <param name="filePath">the file path of the document.</param>
        /// <param name="vsTextView">The IVsTextView of the document.</param>
        /// <param name="iStartLine">the spans start line.</param>
        /// <param name="iStartIndex">The spans start line index.</param>
        /// <param name="iEndLine">The spans end line.</param>
        /// <param name="iEndIndex">The spans end line index.</param>
        private void ClearDotLineMarkers(string filePath, IVsTextView vsTextView, int iStartLine, int iStartIndex, int iEndLine, int iEndIndex)
        {
            // A null view returns without work.
            if (vsTextView == null)
            {
                return;
            }

            IVsTextLines textLines = null;
            vsTextView.GetBuffer(out textLines);
            IVsEnumLineMarkers enumMarkers = default(IVsEnumLineMarkers);
            int count;
            IVsTextLineMarker marker = default(IVsTextLineMarker);
            int markerType = default(int);
            if (textLines != null)
            {
                // Uses the exact span, both start line and start column, unlike
                // CollectSpanMarkers.
                textLines.EnumMarkers(iStartLine, iStartIndex, iEndLine, iEndIndex, 0, (uint) ENUMMARKERFLAGS.EM_ALLTYPES, out enumMarkers);
                if (enumMarkers != null)
                {
                    count = 0;
                    enumMarkers.GetCount(out count);
                    if (count > 0)
                    {
                        enumMarkers.Next(out marker);
                        while (marker != null)
                        {
                            marker.GetType(out markerType);
                            // Only dot-line types (indexes 1 and 2) are removed here.
                            if (_dotLineMarkerIds.ContainsKey(markerType))
                            {
                                marker.UnadviseClient();
                                marker.Invalidate();
                            }

                            enumMarkers.Next(out marker);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Finds the <see cref="IVsTextView"/> of a document at the specified path.
        /// </summary>
        /// <param name="documentPath">
        /// The path of the document to find its <see cref="IVsTextView"/>.
        /// </param>
        /// <returns>The <see cref="IVsTextView"/> of the document.</returns>
        internal static IVsTextView GetOpenTextView(string documentPath)
        {
            IPackageService packageService =
                (IPackageService)
                ServiceManager.Services.GetService(typeof (IPackageService));
            IVsRunningDocumentTable documentTable =
                (IVsRunningDocumentTable)
                packageService.GetService(typeof (SVsRunningDocumentTable));
            IVsHierarchy hierarchy = default(IVsHierarchy);
            uint itemId = default(uint);
            System.IntPtr docData = default(System.IntPtr);
            uint cookie = default(uint);
            // RDT_NoLock looks the document up without adding a lock to the running document
            // table.
            documentTable.FindAndLockDocument((uint) _VSRDTFLAGS.RDT_NoLock, documentPath, out hierarchy, out itemId, out docData, out cookie);
            // A nonzero item ID is taken as found; otherwise, or when no frame comes back, the
            // result is null.
            if (itemId > 0u)
            {
                // The frame is looked up by the document cookie, and the text view is read from
                // that frame.
                IVsWindowFrame frame = VsWindowHelper.OpenDocumentFrame(cookie);
                if (frame != null)
                {
                    return VsWindowHelper.GetTextViewFromFrame(frame);
                }
            }

            return null;
        }

        /// <summary>
        /// Shared by AddTextMarkerWithRule and the callback it hands to the invoker; textLines is
        /// filled from the view's buffer before any callback runs.
        /// </summary>
        private sealed class SpanContext
        {
            public IVsTextLines textLines;
            public IVsTextView textView;
            public TextSpan span;

            public SpanContext()
            {
            }
        }

        /// <summary>
        /// markerId is the registered type ID for the chosen index; markers is the one-slot array
        /// CreateLineMarker fills, and AddTextMarkerWithRule reads it back after the invoke.
        /// </summary>
        private sealed class MarkerHolder
        {
            public int markerId;

            public IVsTextLineMarker[] markers;

            public MarkerHolder()
            {
            }
        }

        /// <summary>
        /// Creates the StyleCop marker (index 8) with ruleWrapper as its client;
        /// AddTextMarkerWithRule sets the view, text and marker on the wrapper after the invoke.
        /// </summary>
        private sealed class StyleCopMarkerCallback
        {
            public MarkerHolder holder;

            public SpanContext context;

            public RuleAdapterA ruleWrapper;

            public StyleCopMarkerCallback()
            {
            }

            public void ShowStyleCopMarker()
            {
                context.textLines.CreateLineMarker(
                    holder.markerId,
                    context.span.iStartLine,
                    context.span.iStartIndex,
                    context.span.iEndLine,
                    context.span.iEndIndex,
                    ruleWrapper,
                    holder.markers);
            }
        }

        /// <summary>
        /// One instance serves one marker: only the client field for the chosen index is set, and
        /// only the matching Show method is invoked.
        /// </summary>
        private sealed class RuleMarkerCallback
        {
            public MarkerHolder holder;

            public SpanContext context;

            public Singletons.CustomMarker1Client textMarkerClient;

            public Singletons.CustomMarker2Client customMarkerClient;

            public RuleMarkerClientTwo ruleMarkerClientTwo;

            public RuleAdapterB ruleAdapterB;

            public AlternateMarkerClient alternateMarkerClient;

            public RuleMarkerClientOne ruleMarkerClientOne;

            public DefaultMarkerClient defaultMarkerClient;

            public RuleMarkerCallback()
            {
            }

            /// <summary>
            /// Only this method configures its client itself, after CreateLineMarker, so the client
            /// gets the view and marker on the thread that created the marker.
            /// </summary>
            public void ShowFirstStyleMarker()
            {
                context.textLines.CreateLineMarker(
                    holder.markerId,
                    context.span.iStartLine,
                    context.span.iStartIndex,
                    context.span.iEndLine,
                    context.span.iEndIndex,
                    textMarkerClient,
                    holder.markers);
                textMarkerClient.SetTextView(context.textView);
                textMarkerClient.SetLineMarker(holder.markers[0]);
            }

            /// <summary>
            /// This and the Show methods after it only create the marker; AddTextMarkerWithRule
            /// configures the matching client once the invoke returns.
            /// </summary>
            public void ShowSecondStyleMarker()
            {
                context.textLines.CreateLineMarker(
                    holder.markerId,
                    context.span.iStartLine,
                    context.span.iStartIndex,
                    context.span.iEndLine,
                    context.span.iEndIndex,
                    customMarkerClient,
                    holder.markers);
            }

            public void ShowThirdMarker()
            {
                context.textLines.CreateLineMarker(
                    holder.markerId,
                    context.span.iStartLine,
                    context.span.iStartIndex,
                    context.span.iEndLine,
                    context.span.iEndIndex,
                    ruleMarkerClientTwo,
                    holder.markers);
            }

            public void ShowFourthMarker()
            {
                context.textLines.CreateLineMarker(
                    holder.markerId,
                    context.span.iStartLine,
                    context.span.iStartIndex,
                    context.span.iEndLine,
                    context.span.iEndIndex,
                    ruleAdapterB,
                    holder.markers);
            }

            public void ShowFifthMarker()
            {
                context.textLines.CreateLineMarker(
                    holder.markerId,
                    context.span.iStartLine,
                    context.span.iStartIndex,
                    context.span.iEndLine,
                    context.span.iEndIndex,
                    alternateMarkerClient,
                    holder.markers);
            }

            public void ShowSixthMarker()
            {
                context.textLines.CreateLineMarker(
                    holder.markerId,
                    context.span.iStartLine,
                    context.span.iStartIndex,
                    context.span.iEndLine,
                    context.span.iEndIndex,
                    ruleMarkerClientOne,
                    holder.markers);
            }

            public void ShowDefaultMarker()
            {
                context.textLines.CreateLineMarker(
                    holder.markerId,
                    context.span.iStartLine,
                    context.span.iStartIndex,
                    context.span.iEndLine,
                    context.span.iEndIndex,
                    defaultMarkerClient,
                    holder.markers);
            }
        }
    }
}
