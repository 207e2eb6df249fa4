/*
 * Keeps one shared registry of documentation-maintenance markers, indexed two ways: by location in
 * Words and by file path in FileWords. It also holds one DocumentationAdornment per open file
 * path. Text views register through AddTextView, and markers enter both indexes through AddItem or
 * AddRange. The Clear and Remove methods take markers out and raise WordRemoved once per marker,
 * while Changed fires when the whole set is replaced or wiped. RemoveLocation is the one helper
 * that takes a location out of both indexes. Only the add methods lock, and they use
 * Monitor.TryEnter, so an index whose lock is held elsewhere is not updated by that call.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using TalreLio.GhostDoc.DocumentationMaintenance;
using System.Windows.Forms;
using TalreLio.GhostDoc;
using TalreLio.Core.Services;
using TalreLio.Core.ExceptionHandling;

using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Editor;
using TalreLio.CodeObjectModel.Reflection;
using Microsoft.VisualStudio.TextManager.Interop;
using Microsoft.VisualStudio.Text.Outlining;

namespace DocumentationMaintenance
{
    internal class AdornmentManager
    {
        /// <summary>
        /// One marker per location key: adding a marker at a location already present replaces the
        /// earlier one, and RemoveLocation runs first. The 2000 is only the starting capacity.
        /// </summary>
        Dictionary<MaintenanceItemLocation, DocumentationMarkerInfo> Words = new Dictionary<MaintenanceItemLocation, DocumentationMarkerInfo>(2000);

        /// <summary>
        /// Keys are compared ignoring case, so two paths differing only in letter case share one
        /// adornment entry.
        /// </summary>
        Dictionary<string, DocumentationAdornment> FileAdornments = new Dictionary<string, DocumentationAdornment>(500, StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Per-file marker lists, keyed case-insensitively like FileAdornments. The add methods
        /// append without checking for duplicates, so the same marker can appear more than once in
        /// a list.
        /// </summary>
        Dictionary<string, List<DocumentationMarkerInfo>> FileWords = new Dictionary<string, List<DocumentationMarkerInfo>>(50, StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Signature of the per-marker notification that OnItemCleared raises whenever a marker is
        /// cleared or removed.
        /// </summary>
        internal delegate void WordRemovedHandler(DocumentationMarkerInfo word);
        WordRemovedHandler itemClearTrigger;
    	/// <summary>
    	/// The accessors combine and remove delegates on the itemClearTrigger field directly, so
    	/// adding a handler twice makes it run twice.
    	/// </summary>
    	internal event WordRemovedHandler WordRemoved
        {
            add
            {
                itemClearTrigger = (WordRemovedHandler)Delegate.Combine(itemClearTrigger, value);
            }
            remove
            {
                itemClearTrigger = (WordRemovedHandler)Delegate.Remove(itemClearTrigger, value);
            }
        }
        /// <summary>
        /// Signature of the set-wide notification that OnClear raises.
        /// </summary>
        internal delegate void ChangedHandler(object sender, EventArgs e);
        ChangedHandler ClearTrigger;
        /// <summary>
        /// Raised through OnClear when ItemsByLocation is replaced, when RaiseChanged is called,
        /// and at the end of a ClearAll that had work to do.
        /// </summary>
        internal event ChangedHandler Changed
        {
            add
            {
                ClearTrigger = (ChangedHandler)Delegate.Combine(ClearTrigger, value);
            }
            remove
            {
                ClearTrigger = (ChangedHandler)Delegate.Remove(ClearTrigger, value);
            }
        }

        System.Windows.Forms.Timer inactiveFileCheckTimer = new System.Windows.Forms.Timer();

        /// <summary>
        /// Created once during type initialization. Every caller of Instance() shares these
        /// dictionaries.
        /// </summary>
        static AdornmentManager instance = new AdornmentManager();
        public static AdornmentManager Instance()
        {
            {
                return instance;
            }
        }
        /// <summary>
        /// The getter returns the live dictionary, not a copy. The setter swaps only the location
        /// index and raises Changed; FileWords and the adornments are left as they were.
        /// </summary>
        internal Dictionary<MaintenanceItemLocation, DocumentationMarkerInfo> ItemsByLocation
        {
            get
            {
                return Words;
            }
            set
            {
                Words = value;
                OnClear(EventArgs.Empty);
            }
        }
        /// <summary>
        /// Returns the live per-file dictionary, so changes made by callers bypass the events
        /// raised here.
        /// </summary>
        internal Dictionary<string, List<DocumentationMarkerInfo>> ItemsByFile
        {
            get
            {
                return FileWords;
            }
        }

        internal Dictionary<string, DocumentationAdornment> AdornmentsByFile
        {
            get
            {
                return FileAdornments;
            }
        }
        /// <summary>
        /// Registers an adornment for a view, unless the package is not yet loaded or the view's
        /// file path is already tracked.
        /// </summary>
        public void AddTextView(IWpfTextView textView, IOutliningManagerService outliningManager)
        {
            IPackageService pck = (IPackageService)ServiceManager.Services.GetService(typeof(IPackageService));
            // The provider is cast to VsPackage before Loaded is read, so a provider of another
            // type throws InvalidCastException here.
            if (pck == null || !((VsPackage)pck.ServiceProvider).Loaded)
            {
                UnhandledExceptionManager.LogHandler("DocumentationMaintenanceAdornmentManager->return ServiceProvider.Loaded");
                return;
            }

            string file = DocumentationAdornment.GetDocumentFilePath(textView);

            UnhandledExceptionManager.LogHandler(string.Format(
                "DocumentationMaintenanceAdornmentManager->AddTextView for '{0}'", file));

            // While a path is tracked, a second view of the same file gets no adornment from this
            // method until FileAdornment_Closed drops the entry.
            if (FileAdornments.ContainsKey(file))
             return;
            // GetOrCreateSingletonProperty stores the adornment in the view's property bag, so one
            // view never gets two adornments.
            DocumentationAdornment _file = textView.Properties.GetOrCreateSingletonProperty<DocumentationAdornment>(delegate { return new DocumentationAdornment(textView, this, outliningManager); });
            // FileAdornment_Closed casts the sender of this notification to the file path string
            // and untracks that path.
            _file.AddChangedHandler(FileAdornment_Closed);
            FileAdornments.Add(file, _file);
        }

        public void RaiseChanged()
        {
            OnClear(EventArgs.Empty);
        }

        /// <summary>
        /// Only Item3 of each tuple is used; the maintenance item and line marker in Item1 and
        /// Item2 are ignored. The two phases take separate locks, and each catches and logs its own
        /// failure, so one index can be updated while the other is not.
        /// </summary>
        public void AddRange(string fileName, List<Tuple<DocumentationMaintenanceItem, IVsTextLineMarker, DocumentationMarkerInfo>> words)
        {
            try
            {
                if (Monitor.TryEnter(Words))
                {
                    try
                    {
                        for (int i = 0; i < words.Count; i++)
                        {
                            var y = words[i];
                            DocumentationMarkerInfo word = y.Item3;
                            MaintenanceItemLocation location = word.Location;

                            // Example: if a word's location L is already a key, RemoveLocation
                            // drops the old entry from Words and filters FileWords. The new word
                            // then takes key L.
                            if (Words.ContainsKey(location))
                                RemoveLocation(location);

                            Words[location] = word;
                        }
                    }
                    finally
                    {
                        Monitor.Exit(Words);
                    }
                }
            }
            catch (Exception exc)
            {
                UnhandledExceptionManager.LogExceptionHandler(
                "DocumentationMaintenanceAdornmentManager->AddRange 1: ",
                exc);
            }
            // Every word is filed under the fileName argument, even if its own Location.FileName
            // differs.
            try
            {
                string file = fileName;
                // If the lock is busy, none of the words are appended. Calling AddRange twice with
                // the same words appends them twice.
                if (Monitor.TryEnter(FileWords))
                {
                    try
                    {
                        for (int i = 0; i < words.Count; i++)
                        {
                            var y = words[i];
                            DocumentationMarkerInfo word = y.Item3;
                            if (FileWords.ContainsKey(file))
                                FileWords[file].Add(word);
                            else
                            {
                                List<DocumentationMarkerInfo> fw = new List<DocumentationMarkerInfo>();
                                fw.Add(word);
                                FileWords.Add(file, fw);
                            }
                        }
                    }
                    finally
                    {
                        Monitor.Exit(FileWords);
                    }
                }
            }
            catch (Exception exc)
            {
                UnhandledExceptionManager.LogExceptionHandler(
                "DocumentationMaintenanceAdornmentManager->AddRange 2: ",
                exc);
            }
        }

        public void AddItem(DocumentationMaintenanceItem assistItem, IVsTextLineMarker marker)
        {
            try
            {
                // Falls back to string.Empty when the item has no project file, and the marker is
                // filed under that key.
                string fName = string.Empty;
                IProjectFile proj = assistItem.GetProjectFile();
                if (proj != null)
                    fName = proj.FullName;

                MaintenanceItemLocation location = new MaintenanceItemLocation(
                    assistItem,
                    fName,
                    assistItem.Line,
                    assistItem.Column,
                    assistItem.Line,
                    assistItem.Column + (assistItem.Name != null ? assistItem.Name.Length : 1));

                DocumentationMarkerInfo word = new DocumentationMarkerInfo(assistItem, location, marker);

                // If another thread holds the Words lock, the location index is not updated, but
                // the code below still appends the marker to the file list.
                if (Monitor.TryEnter(Words))
                {
                    try
                    {
                        if (Words.ContainsKey(location))
                            RemoveLocation(location);
                        Words[location] = word;
                    }
                    finally
                    {
                        Monitor.Exit(Words);
                    }
                }

                // Failures while updating the file index are caught and logged here, apart from
                // failures while building the location or marker.
                try
                {
                    string file = fName;
                    if (Monitor.TryEnter(FileWords))
                    {
                        try
                        {
                            if (FileWords.ContainsKey(file))
                                FileWords[file].Add(word);
                            else
                            {
                                List<DocumentationMarkerInfo> fw = new List<DocumentationMarkerInfo>();
                                fw.Add(word);
                                FileWords.Add(file, fw);
                            }
                        }
                        finally
                        {
                            Monitor.Exit(FileWords);
                        }
                    }
                }
                catch (Exception exc)
                {
                    UnhandledExceptionManager.LogExceptionHandler(
                    "DocumentationMaintenanceAdornmentManager->AddSpellingWord",
                    exc);
                }
            }
            catch (Exception exc)
            {
                UnhandledExceptionManager.LogExceptionHandler(
                    "DocumentationMaintenanceAdornmentManager->AddSpellingWord",
                    exc);
            }
        }
        /// <summary>
        /// The sender is expected to be the file path string; any other type makes the cast throw,
        /// and the exception is logged. Paths that are not tracked are ignored.
        /// </summary>
        void FileAdornment_Closed(object sender, EventArgs e)
        {
            try
            {
                string viewfile = (string)sender;

                if (FileAdornments.ContainsKey(viewfile))
                {
                    DocumentationAdornment fileAdornment = FileAdornments[viewfile];
                    FileAdornments.Remove(viewfile);
                }
            }
            catch (Exception exc)
            {
                UnhandledExceptionManager.LogExceptionHandler(
                    "DocumentationMaintenanceAdornmentManager->FileAdornment_Closed",
                    exc);
            }
        }

    	/// <summary>
    	/// The delegate is copied to a local first, so a handler removed between the null check and
    	/// the call cannot turn the call into a null invocation.
    	/// </summary>
    	void OnClear(EventArgs e)
        {
            ChangedHandler handler = ClearTrigger;
            if (handler != null)
                handler(this, e);
        }
        void OnItemCleared(DocumentationMarkerInfo word)
        {
            if (itemClearTrigger != null)
                itemClearTrigger(word);
        }

        /// <summary>
        /// Does nothing for an unknown location. The marker is read before RemoveLocation so it can
        /// be passed to WordRemoved after both indexes drop it.
        /// </summary>
        public void RemoveItem(MaintenanceItemLocation location)
        {
            if (Words.ContainsKey(location))
            {
                DocumentationMarkerInfo word = Words[location];
                RemoveLocation(location);
                OnItemCleared(word);
            }
        }

        /// <summary>
        /// Clears the relevant items in File.
        /// </summary>
        public void ClearItemsInFile(string filename)
        {
            ClearItemsInFile(filename, null);
        }

        /// <summary>
        /// Clears the relevant items in File.
        /// </summary>
        public void ClearItemsInFile(string filename, List<uint> lineList)
        {
            UnhandledExceptionManager.LogHandler(string.Format(
                "DocumentationMaintenanceAdornmentManager->ClearDMItemsInFile '{0}'", filename));

            // Only the file list and WordRemoved are affected; Words keeps the cleared markers.
            if (FileWords.ContainsKey(filename))
            {
                List<DocumentationMarkerInfo> fileWords = FileWords[filename];
                List<DocumentationMarkerInfo> newFileWords = new List<DocumentationMarkerInfo>(fileWords.Count);

                if (fileWords != null)
                {
                    for (int i = 0, cnt = fileWords.Count; i < cnt; i++)
                    {
                        DocumentationMarkerInfo word = fileWords[i];
                        if (lineList == null || lineList.Count == 0 || lineList.Contains((uint)word.GetStartLine()))
                        {
                            OnItemCleared(word);
                        }
                        else
                        {
                            newFileWords.Add(word);
                        }
                    }
                }

                // A full clear removes the file's key outright, while a partial clear replaces the
                // list with the kept markers.
                if (lineList == null || lineList.Count == 0)
                    FileWords.Remove(filename);
                else
                    FileWords[filename] = newFileWords;
            }
        }

        /// <summary>
        /// Clears the relevant items in File.
        /// </summary>
        public void ClearItemsInRegion(string filename, IRegion region)
        {
            UnhandledExceptionManager.LogHandler(string.Format(
                "DocumentationMaintenanceAdornmentManager->ClearDMItemsInFile '{0}'", filename));

            // The parser service is fetched even when region is null, where it goes unused.
            IParserService Parser = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));

            if (FileWords.ContainsKey(filename))
            {
                List<DocumentationMarkerInfo> fileWords = FileWords[filename];
                List<DocumentationMarkerInfo> newFileWords = new List<DocumentationMarkerInfo>(fileWords.Count);

                if (fileWords != null)
                {
                    for (int i = 0, cnt = fileWords.Count; i < cnt; i++)
                    {
                        DocumentationMarkerInfo word = fileWords[i];
                        if (region == null)
                        {
                            OnItemCleared(word);
                        }
                        else
                        {
                            // Each marker coordinate is shifted up by one before the region is
                            // built, so the two regions are compared in the same coordinates.
                            IRegion locationRegion = Parser.CreateRegion(word.GetStartLine() + 1, word.GetStartIndex() + 1, -1, word.GetEndLine() + 1, word.GetEndIndex() + 1, -1);
                            // A marker is cleared if either of the two region tests passes; all
                            // other markers are kept.
                            if (locationRegion.IsIntersectRegion(region.StartLine, region.StartColumn, region.EndLine, region.EndColumn) || region.IsInsideRegion(locationRegion))
                            {
                                OnItemCleared(word);
                            }
                            else
                            {
                                newFileWords.Add(word);
                            }
                        }
                    }
                }

                // A null region cleared every marker above, so the file's key is removed, as in
                // ClearItemsInFile.
                if (region == null)
                    FileWords.Remove(filename);
                else
                    FileWords[filename] = newFileWords;
            }
        }

        /// <summary>
        /// Returns early when Words is empty, even if FileWords still holds entries. In that case
        /// nothing is cleared and Changed is not raised.
        /// </summary>
        public void ClearAll()
        {
            if (Words.Count == 0)
                return;

            Words.Clear();
            FileWords.Clear();

            // Removes the drawn adornments from every tracked view's layer. WordRemoved is not
            // raised here, so only Changed signals the reset.
            foreach (DocumentationAdornment fa in FileAdornments.Values)
                fa.AdornmentLayer.RemoveAllAdornments();

            OnClear(EventArgs.Empty);
        }

        /// <summary>
        /// Finds the first marker whose TextMarker is the very same instance, raises WordRemoved
        /// for it, and drops it from the file list only. Words keeps it.
        /// </summary>
        public void RemoveItemByMarker(string filename, IVsTextLineMarker marker)
        {
            if (FileWords.ContainsKey(filename))
            {
                List<DocumentationMarkerInfo> _fileWords = FileWords[filename];
                if (_fileWords != null)
                {
                    // The count is captured once; this is sound because the loop breaks straight
                    // after the single removal.
                    for (int i = _fileWords.Count, j = 0; j < i; j++)
                    {
                        DocumentationMarkerInfo word = _fileWords[j];
                        if (word.TextMarker == marker)
                        {
                            OnItemCleared(word);
                            bool result = _fileWords.Remove(word);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Raises WordRemoved for each marker whose range contains the given span, but changes
        /// neither dictionary itself.
        /// </summary>
        public void ClearItemsAtPosition(string filename, int startLine, int startColumn, int endLine, int endColumn)
        {
            if (FileWords.ContainsKey(filename))
            {
                List<DocumentationMarkerInfo> _fileWords = FileWords[filename];
                if (_fileWords != null)
                {
                    int fileWordsCount = _fileWords.Count;
                    // Matches are gathered first, so the events fire only after the scan ends and
                    // a handler that edits the list cannot disturb the loop.
                    List<DocumentationMarkerInfo> moveWords = new List<DocumentationMarkerInfo>(fileWordsCount);

                    for (int i = 0; i < fileWordsCount; i++)
                    {
                        DocumentationMarkerInfo word = _fileWords[i];
                        if (word.ContainsRange(startLine, startColumn, endLine, endColumn))
                        {
                            moveWords.Add(word);
                        }
                    }

                    int cnt = moveWords.Count;
                    for (int i = 0; i < cnt; i++)
                    {
                        OnItemCleared(moveWords[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Takes no lock itself. AddItem and AddRange call it while holding the Words lock, and
        /// RemoveItem calls it with no lock held.
        /// </summary>
        void RemoveLocation(MaintenanceItemLocation location)
        {
            bool removed = Words.Remove(location);
            string file = location.FileName;
            if (FileWords.ContainsKey(file))
            {
                List<DocumentationMarkerInfo> fw = FileWords[file];
                List<DocumentationMarkerInfo> newFileWords = new List<DocumentationMarkerInfo>(fw.Count);

                if (fw != null)
                {
                    for (int i = 0, cnt = fw.Count; i < cnt; i++)
                    {
                        DocumentationMarkerInfo word = fw[i];

                        // List entries are compared by reference to the Location object, so an
                        // entry is dropped only if it holds this very instance, not an equal copy.
                        if (!ReferenceEquals(word.Location, location))
                        {
                            newFileWords.Add(word);
                        }
                    }
                }

                // The filtered copy replaces the list, and the file key stays in place even when
                // the list becomes empty.
                FileWords[file] = newFileWords;
            }
        }
    }
}
