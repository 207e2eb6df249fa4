/*
 * Keeps a table that maps each file name, ignoring case, to a list of violation markers, and tells
 * listeners through events when markers change. The add methods create a file's list on demand,
 * with an inactive placeholder entry first. They skip a marker that equals one already in the list
 * or sits at the same line and column as one. The edit callbacks drop markers on the lines an edit
 * touched and then raise Changed with the file name as sender. The clear methods dispose markers
 * before removing them: ClearMarkers leaves a placeholder-only list behind, while ClearAllMarkers
 * empties the table and raises Cleared instead. One shared instance is reached through Instance,
 * and most reads and writes of the table lock on the dictionary object itself.
 */
namespace Singletons
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using Microsoft.VisualStudio.TextManager.Interop;
    using TalreLio.CodeItRight.Sdk.Core.Rules;
    using TalreLio.Core.ExceptionHandling;
    using EnvDTE;

    using TalreLio.CodeObjectModel.Reflection;
    using TalreLio.Core.Services;


    internal sealed class MarkerStore
    {
        /// <summary>
        /// Handlers must not assume the sender's type: the one-argument OnChanged passes this
        /// store, while the file-name overload passes the file name string.
        /// </summary>
        internal event MarkerChangedHandler Changed;

        internal event MarkerChangedHandler Cleared;

        internal event TypeChangedHandler TypeChanged;

        internal delegate void TypeChangedHandler(StatusKind type);

        internal delegate void MarkerChangedHandler(object sender, EventArgs e);

        private static MarkerStore serviceSingleton;

        /// <summary>
        /// With the OrdinalIgnoreCase comparer, "C:\A.cs" and "c:\a.cs" share one list, so lookups
        /// by name ignore case. Lists built here start with an inactive entry that has no text
        /// marker and no rule.
        /// </summary>
        private Dictionary<string, Collection<ViolationMarkData>> markerViolationTable;

        public MarkerStore() {
             markerViolationTable = new Dictionary<string, Collection<ViolationMarkData>>(StringComparer.OrdinalIgnoreCase); 
             OnChanged(EventArgs.Empty);
        }

        /// <summary>
        /// Hands out the live dictionary rather than a copy, so callers walking it should lock on
        /// the same dictionary object as this class does.
        /// </summary>
        internal Dictionary<string, Collection<ViolationMarkData>> GetMarkerMap()
        {
            return markerViolationTable;
        }
        
        protected internal void OnChanged(EventArgs e)
        {
            if(Changed != null)
            {
                Changed(this, e); 
            } 
        }

        protected internal void OnChanged(string documentName, EventArgs e)
        {
            if(Changed != null)
            {
                Changed(documentName, e);
            }
        }

        protected internal void OnCleared(EventArgs e)
        {
            if (Cleared != null)
            { 
                Cleared(this, e);
            }
        }

        /// <summary>
        /// Scans the file's list in order and returns the first entry whose TextMarker is the given
        /// marker by reference. Returns null if the file is unknown or nothing matches.
        /// </summary>
        internal ViolationMarkData FindMarker(string fullyQualifiedFileName, IVsTextLineMarker marker)
        { 
            lock (markerViolationTable)
            {
                if (markerViolationTable.ContainsKey(fullyQualifiedFileName))
                {
                    Collection<ViolationMarkData> markersForFileName;
                    markersForFileName = markerViolationTable[fullyQualifiedFileName];
                    if (markersForFileName != null)
                    {
                        foreach (var markerViolation in markersForFileName)
                        {
                            if (markerViolation.TextMarker == marker)
                            {
                                return markerViolation;
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// The placeholder list is built before taking the lock. If the file already has an entry,
        /// that list is thrown away and the existing markers stay as they are.
        /// </summary>
        internal void EnsureFileEntry(string fullyQualifiedFileName)
        {
            Collection<ViolationMarkData> emptyMarkersCollection = new Collection<ViolationMarkData>();
            emptyMarkersCollection.Add(new ViolationMarkData(fullyQualifiedFileName,
                                                                                    (IVsTextLineMarker)null,
                                                                                null,
                                                                               ActivationState.Inactive));
            lock (markerViolationTable)
            {
                if (!markerViolationTable.ContainsKey(fullyQualifiedFileName))
                {
                    markerViolationTable.Add(fullyQualifiedFileName, emptyMarkersCollection);
                }
            }
        }

        /// <summary>
        /// Takes the position from an EditPoint. Adding a marker does not raise Changed; callers
        /// use RegisterCurrentDocumentMarker to notify listeners. Exceptions are logged and not
        /// rethrown.
        /// </summary>
        internal void AddMarkerForDocument(string fullyQualifiedFileName, EditPoint currentLine, IRule rule)
        {
            try
            {
                // This lookup and the list changes below run under the lock, like FindMarker
                // and the clear methods.
                lock (markerViolationTable)
                {
                if (markerViolationTable.ContainsKey(fullyQualifiedFileName))
                {
                    ViolationMarkData newMarker = new ViolationMarkData(fullyQualifiedFileName, currentLine, rule, ActivationState.Active);
                    ICollection<ViolationMarkData> markersForFileName = markerViolationTable[fullyQualifiedFileName];
                    if (!markersForFileName.Contains(newMarker))
                    {
                        if (!RuleViolationExists(fullyQualifiedFileName, currentLine.Line, currentLine.DisplayColumn))
                        {
                            markersForFileName.Add(new ViolationMarkData(fullyQualifiedFileName, currentLine, rule, ActivationState.Active));
                        }
                    }
                }
                else
                {
                    // A file seen for the first time gets a new list, placeholder first and then
                    // the marker, with no duplicate checks because the list is empty.
                    Collection<ViolationMarkData> newMarkersCollection = new Collection<ViolationMarkData>();
                    newMarkersCollection.Add(new ViolationMarkData(fullyQualifiedFileName,
                                                                                        (IVsTextLineMarker)null,
                                                                                        null,
                                                                                           ActivationState.Inactive));
                    newMarkersCollection.Add(new ViolationMarkData(fullyQualifiedFileName, currentLine, rule, ActivationState.Active));
                    // The whole lookup is locked, so no other caller can add the file between the
                    // check above and here.
                    markerViolationTable.Add(fullyQualifiedFileName, newMarkersCollection);
                }
                }
            }
            catch (Exception ex)
            {
                UnhandledExceptionManager.LogExceptionHandler(ex);
            }
        }

        /// <summary>
        /// Same flow as the EditPoint overload, but the position comes from the marker itself. The
        /// one instance built here is used for the Contains test, the position test and the insert.
        /// </summary>
        internal void AddMarkerForDocument(string fullyQualifiedFileName, IVsTextLineMarker marker, IRule rule)
        {
            try
            {
                ViolationMarkData newMarker = new ViolationMarkData(fullyQualifiedFileName, marker, rule, ActivationState.Active);

                lock (markerViolationTable)
                {
                if (markerViolationTable.ContainsKey(fullyQualifiedFileName))
                {
                    ICollection<ViolationMarkData> markersForFileName = markerViolationTable[fullyQualifiedFileName];
                    if (!markersForFileName.Contains(newMarker))
                    {
                        if (!RuleViolationExists(fullyQualifiedFileName, newMarker.GetLineNumber(), newMarker.GetColumnNumber()))
                        {
                            markersForFileName.Add(newMarker);
                        }
                    }
                }
                else
                {
                    Collection<ViolationMarkData> newMarkersCollection = new Collection<ViolationMarkData>();
                    newMarkersCollection.Add(new ViolationMarkData(fullyQualifiedFileName,
                                                                                        (IVsTextLineMarker)null,
                                                                                        null,
                                                                                           ActivationState.Inactive));
                    newMarkersCollection.Add(newMarker);
                    markerViolationTable.Add(fullyQualifiedFileName, newMarkersCollection);
                }
                }
            }
            catch (Exception ex)
            {
                UnhandledExceptionManager.LogExceptionHandler(ex);
            }
        }

        /// <summary>
        /// Each guard returns without an event: when review isn't possible, when instant review is
        /// off, or while the debugger is running. Listeners get the store as sender.
        /// </summary>
        internal void RegisterCurrentDocumentMarker()
        {
            if (!Analysis.RunningDocumentMonitor.CanReview()) { return; }
            if (!Analysis.RunningDocumentMonitor.IsInstantReviewEnabled()) { return; } 
            if (Analysis.DebuggerModeListener.GetInstance().IsDebugging()) { return; }

            OnChanged(EventArgs.Empty);
        }

        /// <summary>
        /// Same guards as the overload above, but the sender listeners receive is the file name.
        /// </summary>
        internal void RegisterCurrentDocumentMarker(string fullyQualifiedFileName)
        {
            if (!Analysis.RunningDocumentMonitor.CanReview()) { return; }
            if (!Analysis.RunningDocumentMonitor.IsInstantReviewEnabled()) { return; }
            if (Analysis.DebuggerModeListener.GetInstance().IsDebugging()) { return; }
            OnChanged(fullyQualifiedFileName, EventArgs.Empty); 
        }

        internal void OnTypeChanged(StatusKind type)
        {
            if (TypeChanged != null)
            {
                TypeChanged(type);
            }
        }
        
        internal void CurrentLineMarkerMoved(string fullyQualifiedFileName, int currentLine, int numberOfLinesAdded)
        {
            lock (markerViolationTable)
            {
            if (markerViolationTable.ContainsKey(fullyQualifiedFileName))
            {
                ICollection<ViolationMarkData> markersForFileName = markerViolationTable[fullyQualifiedFileName];
                if (markersForFileName != null)
                {
                    foreach (ViolationMarkData marker in markersForFileName)
                    {
                        if (marker.GetLineNumber() == currentLine + 1)
                        {
                            if (marker.GetColumnNumber() <= numberOfLinesAdded + 1)
                            {
                                // The marker is disposed before it leaves the list. The break is
                                // needed because removing an item while its collection is still
                                // being walked by foreach would make the next step throw.
                                marker.Dispose();
                                bool res = markersForFileName.Remove(marker);
                                break;
                            }
                        }
                    }
                }
            }
            }
            // Raised after the lock is released, even when the file is unknown or nothing was
            // removed.
            OnChanged(fullyQualifiedFileName, EventArgs.Empty);

        }

        internal void CurrentLineMarkerMoved(string fullyQualifiedFileName, int currentLineStart, int currentColStart, int currentLineEnd,
            int currentColEnd)
        {
            if (markerViolationTable.ContainsKey(fullyQualifiedFileName))
            {
                ICollection<ViolationMarkData> markersForFileName = markerViolationTable[fullyQualifiedFileName];
                Collection<ViolationMarkData> markersToDelete = new Collection<ViolationMarkData>();

                try
                {
                    if (markersForFileName != null)
                    {
                        lock (markerViolationTable)
                        {
                            if (markerViolationTable != null)
                            {
                                foreach (ViolationMarkData marker in markersForFileName)
                                {
                                    if (marker.GetLineNumber() >= currentLineStart)
                                    {
                                        if (marker.GetLineNumber() <= currentLineEnd)
                                        {
                                            marker.Dispose();
                                            markersToDelete.Add(marker);
                                        }
                                    }
                                }

                                // Markers are first collected and only then removed, because the
                                // list can't change while the first loop is walking it.
                                foreach (ViolationMarkData deletedMarker in markersToDelete)
                                {
                                    bool res = markersForFileName.Remove(deletedMarker);
                                }
                            }
                        }
                        // Raised only when the file has an entry whose list isn't null. Exceptions
                        // from disposing or removing are logged here.
                        OnChanged(fullyQualifiedFileName, EventArgs.Empty);
                    }
                }
                catch (Exception ex)
                {
                    UnhandledExceptionManager.LogExceptionHandler(ex);
                }
            }
        }

        /// <summary>
        /// Removes the markers of a document and notifies all listeners. 
        /// </summary>
        /// <param name="fullyQualifiedFileName"></param>
        internal void ClearMarkers(string fullyQualifiedFileName)
        {
            try
            {
                lock (markerViolationTable)
                {
                    // On an empty table, the return leaves the whole method, so no placeholder
                    // entry is made and no Changed event is raised.
                    if (markerViolationTable.Count == 0) { return; }
                    if (markerViolationTable.ContainsKey(fullyQualifiedFileName))
                    {
                        ICollection<ViolationMarkData> markersForFileName = markerViolationTable[fullyQualifiedFileName];
                        if (markersForFileName != null)
                        {
                            foreach (ViolationMarkData marker in markersForFileName)
                            {
                                marker.Dispose();
                            }
                        }

                        // The lock ends after this removal. EnsureFileEntry then takes it again to
                        // put back a placeholder-only list, so the file stays known and later adds
                        // go down the existing-entry path.
                        bool res = markerViolationTable.Remove(fullyQualifiedFileName);
                    }
                }

                EnsureFileEntry(fullyQualifiedFileName);
                OnChanged(fullyQualifiedFileName, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                UnhandledExceptionManager.LogExceptionHandler(ex);
            }
        }


        /// <summary>
        /// Disposes every marker in every list and empties the table, leaving no placeholder
        /// entries. Listeners get Cleared rather than Changed. When the table is already empty, the
        /// method returns early and raises no event.
        /// </summary>
        internal void ClearAllMarkers()
        {
            try
            {
                lock (markerViolationTable)
                {
                    if (markerViolationTable.Count == 0) { return; }
                    foreach (Collection<ViolationMarkData> markersForFileName in markerViolationTable.Values)
                    {
                        if (markersForFileName != null)
                        {
                            foreach (ViolationMarkData marker in markersForFileName)
                            {
                                marker.Dispose();
                            }
                        }
                    }
 
                    markerViolationTable.Clear();
                }
                 
                OnCleared(EventArgs.Empty);
            }
            catch (Exception ex)
            {
                UnhandledExceptionManager.LogExceptionHandler(ex);
            }
        }

        /// <summary>
        /// Does nothing if the add-in service or its application object is missing. Otherwise it
        /// moves the active document's selection to the start, then to the marker's line and
        /// column. Failures are logged through the handled-exception service.
        /// </summary>
        internal void NavigateToMarker(ViolationMarkData marker)
        {
            IAmbienceAddInService ambienceError = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
            if (ambienceError != null)
            {
                if (ambienceError.ApplicationObject != null)
                {
                    try
                    {
                        ProjectItem item = ambienceError.ApplicationObject.Solution.FindProjectItem(marker.FileName);
                        TextSelection textSelection = (TextSelection)ambienceError.ApplicationObject.ActiveDocument.Selection;
                        textSelection.StartOfDocument(false);
                        textSelection.MoveToLineAndOffset(marker.GetLineNumber(), marker.GetColumnNumber(), false);
                    }
                    catch (Exception ex)
                    {
                        IHandledExceptionService oIHandledExceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                        oIHandledExceptionService.LogExceptionHandler(ex);
                    }
                }
            }
        }

        /// <summary>
        /// The caller must hold the lock and know the key exists, since the indexer throws for an
        /// unknown file; both callers check ContainsKey first. The two int arguments are compared
        /// against a marker's line and its column.
        /// </summary>
        private bool RuleViolationExists(string fullyQualifiedFileName, int startIndex, int endIndex)
        {
            ICollection<ViolationMarkData> markersForFileName = markerViolationTable[fullyQualifiedFileName];// get any markers on this file
            if (markersForFileName == null) { return false; }

            foreach (ViolationMarkData ruleViolation in markersForFileName)
            {
                if (ruleViolation.GetLineNumber() == startIndex)
                {
                    if (ruleViolation.GetColumnNumber() == endIndex)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        #region Singleton Pattern

        /// <summary>
        /// Built on the first read; every later read returns that same instance.
        /// </summary>
        internal static MarkerStore Instance
        {
            get { return serviceSingleton ?? (serviceSingleton = new MarkerStore()); }
        }

        #endregion
    }
}
