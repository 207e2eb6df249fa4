/*
 * Keeps one shared registry of spelling adornments: each entry is stored by its word element in
 * WordAdornments and also appended to a per-file list in pendingWords, while each open text view
 * gets one SpellingFileAdornment keyed by its document path. AddSpellingWord records a found word
 * in both collections. The clearing methods drop entries from the per-file lists and raise
 * WordCleared for each one, so listeners can take down that word's marker. ClearAll empties
 * everything and strips the adornment layers directly. AdornmentsChanged tells listeners to
 * redraw; AddTextView raises it through a one-second timer, and NotifyChanged raises it at once.
 * File path keys compare ordinally and ignore case, so paths that differ only in case share one
 * entry.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.Text.Outlining;
using Microsoft.VisualStudio.TextManager.Interop;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;
using TalreLio.GhostDoc;
using TalreLio.Spelling;
namespace DocumentationMaintenance
{
    /// <summary>
    /// Callers reach the shared object through Instance; the three dictionaries are exposed live,
    /// so any caller that changes them changes the manager's state.
    /// </summary>
    internal class SpellingAdornmentManager
    {
        /// <summary>
        /// Represents the method that handles a change of the spelling adornments.
        /// </summary>
        internal delegate void AdornmentsChangedHandler(object sender, EventArgs e);
        /// <summary>
        /// Occurs when the spelling adornments have changed.
        /// </summary>
        internal event AdornmentsChangedHandler AdornmentsChanged;
        /// <summary>
        /// Represents the method that handles a cleared <see cref="AdornmentEntry" />.
        /// </summary>
        internal delegate void WordClearedHandler(AdornmentEntry word);
        /// <summary>
        /// Occurs when a spelling word has been cleared.
        /// </summary>
        internal event WordClearedHandler WordCleared;
        /// <summary>
        /// The spelling words by their word element.
        /// </summary>
        private Dictionary<WordElement, AdornmentEntry> wordAdornments 
            = new Dictionary<WordElement, AdornmentEntry>(1000);
        /// <summary>
        /// Stores the text layer for every active text view.
        /// </summary>
        private Dictionary<string, SpellingFileAdornment> fileAdornments 
            = new Dictionary<string, SpellingFileAdornment>(10, StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Lists of entries keyed by full source path. Clearing by lines, by region or by word
        /// element can leave a key with an empty list, while clearing a whole file removes the key.
        /// </summary>
        private Dictionary<string, List<AdornmentEntry>> pendingWords
            = new Dictionary<string, List<AdornmentEntry>>(50, StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Timer to start creation of layers for adornments.
        /// </summary>
        private Timer refreshTimer = new Timer();
        /// <summary>
        /// The handler currently attached to the refresh timer, if any.
        /// </summary>
        private EventHandler refreshTickHandler;
        /// <summary>
        /// Initializes a new instance of <see cref="SpellingAdornmentManager" />.
        /// </summary>
        public SpellingAdornmentManager()
        {
        }
        /// <summary>
        /// Created eagerly during type initialization, so Instance always returns this same object.
        /// </summary>
        private static SpellingAdornmentManager instance = new SpellingAdornmentManager();
        public static SpellingAdornmentManager Instance()
        {
            {
                return instance;
            }
        }
        /// <summary>
        /// Reading returns the live dictionary, not a copy. Assigning replaces the whole map and
        /// raises AdornmentsChanged so listeners redraw from the new set.
        /// </summary>
        internal Dictionary<WordElement, AdornmentEntry> WordAdornments
        {
            get
            {
                return this.wordAdornments;
            }
            set
            {
                this.wordAdornments = value;
                this.OnAdornmentsChanged(EventArgs.Empty);
            }
        }
        /// <summary>
        /// Returns the live dictionary, so the caller sees later additions and removals.
        /// </summary>
        internal Dictionary<string, List<AdornmentEntry>> PendingWords
        {
            get
            {
                return this.pendingWords;
            }
        }
        internal Dictionary<string, SpellingFileAdornment> FileAdornments
        {
            get
            {
                return this.fileAdornments;
            }
        }
        /// <summary>
        /// Adds the spell check layer to the view.
        /// </summary>
        /// <param name="view">The view to add the spell check layer.</param>
        /// <param name="outliningManagerService">The service to get outlining region.</param>
        public void AddTextView(IWpfTextView view, IOutliningManagerService outliningManagerService)
        {
            // If the package service is missing or the package has not finished loading, the view
            // is ignored and gets no adornment; a later call for the same view, made once the
            // package is loaded, registers it.
            IPackageService packageService =
            (IPackageService)ServiceManager.Services.GetService(typeof(IPackageService));
            if (packageService == null || !((TalreLio.GhostDoc.VsPackage)packageService.ServiceProvider).Loaded)
            {
                return;
            }
            string filename = SpellingFileAdornment.GetDocumentPath(view);
            UnhandledExceptionManager.LogHandler(
            string.Format("SpellingAdornmentManager->AddTextView for '{0}'", filename));
            // There is at most one SpellingFileAdornment per document path. A second view on the
            // same file returns here and does not touch the timer.
            if (this.fileAdornments.ContainsKey(filename))
            {
                return;
            }
            SpellingFileAdornment spelling =
            new SpellingFileAdornment(view, this, outliningManagerService);
            // OnFileAdornmentClosed casts the sender to string and uses it as the key, so whoever
            // raises this must pass the document path as the sender.
            spelling.AddSpellingChanged(this.OnFileAdornmentClosed);
            this.fileAdornments.Add(filename, spelling);
            this.refreshTimer.Interval = 1000;
            // Only one tick handler is attached at a time. When several views are added in quick
            // succession, each earlier closure is detached, so one AdornmentsChanged serves the
            // whole batch, checked against the last view's buffer.
            if (this.refreshTickHandler != null)
            {
                this.refreshTimer.Tick -= this.refreshTickHandler;
            }
            this.refreshTickHandler =
                delegate(object sender, EventArgs e)
                {
                    try
                    {
                        // If the captured view has no text buffer, nothing happens and the handler
                        // stays attached, so the timer retries every second until a buffer exists.
                        if (view != null)
                        {
                            if (view.TextBuffer != null)
                            {
                                // The timer is stopped and the handler detached before the event
                                // is raised, so the event fires once. Setting the field to null
                                // tells the next AddTextView that nothing is left to detach.
                                this.refreshTimer.Stop();
                                this.refreshTimer.Tick -= this.refreshTickHandler;
                                this.refreshTickHandler = null;
                                this.OnAdornmentsChanged(EventArgs.Empty);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Exceptions are logged and swallowed here, because this runs in a Windows
                        // Forms timer tick and would otherwise escape into the message loop.
                        UnhandledExceptionManager.LogExceptionHandler("AddTextView: ", ex);
                    }
                };
            this.refreshTimer.Tick += this.refreshTickHandler;
            this.refreshTimer.Start();
        }
        /// <summary>
        /// Refreshs the view.
        /// </summary>
        public void NotifyChanged()
        {
            // Raises the event at once, without the delay that AddTextView uses.
            this.OnAdornmentsChanged(EventArgs.Empty);
        }
        private void OnFileAdornmentClosed(object sender, EventArgs e)
        {
            try
            {
                // A sender that is not a string throws InvalidCastException, which is caught and
                // logged below. Only the registry entry is dropped; the SpellingFileAdornment and
                // its layer are not touched here.
                string key = (string)sender;
                if (this.fileAdornments.ContainsKey(key))
                {
                    SpellingFileAdornment spelling = this.fileAdornments[key];
                    bool close = this.fileAdornments.Remove(key);
                }
            }
            catch (Exception ex)
            {
                UnhandledExceptionManager.LogExceptionHandler("SpellingAdornmentManager->FileAdornment_Closed", ex);
            }
        }
        private void OnAdornmentsChanged(EventArgs e)
        {
            if (this.AdornmentsChanged != null)
            {
                this.AdornmentsChanged(this, e);
            }
        }
        private void OnWordCleared(AdornmentEntry word)
        {
            if (this.WordCleared != null)
            {
                this.WordCleared(word);
            }
        }
        /// <summary>
        /// the spelling dictionary has found a SpellingWord. We show this info with a blue line under the word
        /// </summary>
        /// <param name="word">The word.</param>
        /// <param name="wordElement">The word element.</param>
        /// <param name="marker">The text marker of the word.</param>
        public void AddSpellingWord(Word word, WordElement wordElement, IVsTextLineMarker marker)
        {
            try
            {
                // One entry object is shared by both collections, so clearing code can hand the
                // same instance to WordCleared.
                AdornmentEntry spelling = new AdornmentEntry(word, wordElement, marker);
                // save the WordElement object in the dictionary
                if (System.Threading.Monitor.TryEnter(this.wordAdornments))
                {
                    // Monitor.TryEnter does not wait. If another thread holds the lock, this block
                    // is skipped and the word is missing from WordAdornments, though it is still
                    // appended to pendingWords below.
                    try
                    {
                        // RemoveSpellingWord also filters the element out of its file's pending
                        // list. So if element E is added twice, the second call drops the old
                        // entry from both collections, and E ends up once in each.
                        if (this.WordAdornments.ContainsKey(wordElement))
                        {
                            // remove the old marker if the word is in the list.
                            this.RemoveSpellingWord(wordElement);
                        }
                        this.WordAdornments.Add(wordElement, spelling);
                    }
                    finally
                    {
                        System.Threading.Monitor.Exit(this.wordAdornments);
                    }
                }

                try
                {
                    // This path becomes the pendingWords key that the file-level clear methods
                    // look up, with case ignored.
                    string sourceFilePath =
                        wordElement.SourceLine.SourceFile.FullName;
                    // The same non-blocking lock applies here. Under contention the entry is not
                    // listed for its file, so file, line, region and span clears will not find it.
                    if (System.Threading.Monitor.TryEnter(this.pendingWords))
                    {
                        try
                        {
                            if (this.pendingWords.ContainsKey(sourceFilePath))
                            {
                                this.pendingWords[sourceFilePath].Add(spelling);
                            }
                            else
                            {
                                List<AdornmentEntry> newList = new List<AdornmentEntry> { spelling };
                                this.pendingWords.Add(sourceFilePath, newList);
                            }
                        }
                        finally
                        {
                            System.Threading.Monitor.Exit(this.pendingWords);
                        }
                    }
                }
                catch (Exception ex)
                {
                    UnhandledExceptionManager.LogExceptionHandler("SpellingAdornmentManager->AddSpellingWord", ex);
                }
            }
            catch (Exception ex)
            {
                UnhandledExceptionManager.LogExceptionHandler("SpellingAdornmentManager->AddSpellingWord", ex);
            }
        }
        /// <summary>
        /// Clears a s spelling word from the image layer.
        /// </summary>
        /// <param name="wordElement">The wordElement.</param>
        public void ClearSpellingWord(WordElement wordElement)
        {
            // wordElement must not be null, because its Word is read for the log message before
            // any check.
            UnhandledExceptionManager.LogHandler(
            string.Format("SpellingAdornmentManager->ClearSpellingWord '{0}'", wordElement.Word));
            if (this.WordAdornments.ContainsKey(wordElement))
            {
                // The entry is fetched before removal, so WordCleared receives it after it is
                // already gone from both collections.
                AdornmentEntry s = this.WordAdornments[wordElement];
                this.RemoveSpellingWord(wordElement);
                this.OnWordCleared(s);
            }
        }
        /// <summary>
        /// Clears the spelling words from the image layer.
        /// </summary>
        public void ClearSpellingWordsInFile(string filePath)
        {
            // The cast selects the line-list overload rather than the IRegion one. A null list
            // clears every word in the file and removes its key.
            this.ClearSpellingWordsInFile(filePath, (List<uint>)null);
        }
        public void ClearSpellingWordsInFile(string filePath, List<uint> lineList)
        {
            UnhandledExceptionManager.LogHandler(
            string.Format("SpellingAdornmentManager->ClearSpellingWordsInFile '{0}'", filePath));
            if (this.pendingWords.ContainsKey(filePath))
            {
                List<AdornmentEntry> spellingList = 
                this.pendingWords[filePath];
                List<AdornmentEntry> newList = new List<AdornmentEntry>(spellingList.Count);
                if (spellingList != null)
                {
                    for (int i = spellingList.Count, u = 0; u < i; u++)
                    {
                        AdornmentEntry spelling = spellingList[u];
                        if (lineList == null || lineList.Count == 
                        0 || lineList.Contains((uint)spelling.GetStartLine()))
                        {
                            this.OnWordCleared(spelling);
                        }
                        else
                        {
                            newList.Add(spelling);
                        }
                    }
                }
                // A null or empty list removes the key. Otherwise the key keeps only the
                // survivors, which may be an empty list.
                if (lineList == null || lineList.Count == 
                0)
                {
                    bool removed = this.pendingWords.Remove(filePath);
                }
                else
                {
                    this.pendingWords[filePath] = newList;
                }
            }
        }
        public void ClearSpellingWordsInFile(string filePath, IRegion region)
        {
            UnhandledExceptionManager.LogHandler(
            string.Format("SpellingAdornmentManager->ClearSpellingWordsInFile '{0}'", filePath));
            // The parser service is looked up once per call and used only for the intersection
            // tests when a region is given.
            IParserService customParserService =
            (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
            
            if (this.pendingWords.ContainsKey(filePath))
            {
                List<AdornmentEntry> spellingList = this.pendingWords[filePath];
                List<AdornmentEntry> newList = new List<AdornmentEntry>(spellingList.Count);
                if (spellingList != null)
                {
                    for (int i = spellingList.Count, u = 0; u < i; u++)
                    {
                        AdornmentEntry spelling = spellingList[u];
                        if (region == null)
                        {
                            this.OnWordCleared(spelling);
                        }
                        else if (customParserService.CreateRegion(spelling.GetStartLine()
                            + 1, spelling.GetStartIndex() + 1, -1,
                            spelling.GetEndLine() + 1, spelling.GetEndIndex() + 1, -1)
                            .IsIntersectRegion(region.StartLine, region.StartColumn, region.EndLine, region.EndColumn))
                        {
                            this.OnWordCleared(spelling);
                        }
                        else
                        {
                            newList.Add(spelling);
                        }
                    }
                }
                if (region == null)
                {
                    bool removed = this.pendingWords.Remove(filePath);
                }
                else
                {
                    this.pendingWords[filePath] = newList;
                }
            }
        }
        /// <summary>
        /// Clears all spelling words.
        /// </summary>
        public void ClearAll()
        {
            // Returns early whenever WordAdornments is empty, even if pendingWords or the layers
            // still hold entries. No WordCleared is raised here; adornments are removed from each
            // layer directly, and one AdornmentsChanged follows.
            if (this.WordAdornments.Count == 0)
            {
                return;
            }
            this.wordAdornments.Clear();
            this.pendingWords.Clear();
            foreach (SpellingFileAdornment fileData in 
            this.fileAdornments.Values)
            {
                fileData.AdornmentLayer.RemoveAllAdornments();
            }
            this.OnAdornmentsChanged(EventArgs.Empty);
        }
        /// <summary>
        /// Removes the spelling word that has the given marker.
        /// </summary>
        public void RemoveSpellingWordByMarker(string filePath, IVsTextLineMarker marker)
        {
            // Markers are matched by reference, and only the first match is cleared and removed
            // from the file's list. Returning right after Remove keeps the loop from indexing past
            // the shortened list. WordAdornments is not changed.
            if (this.pendingWords.ContainsKey(filePath))
            {
                List<AdornmentEntry> spelling = this.pendingWords[filePath];
                if (spelling != null)
                {
                    for (int i = spelling.Count, u = 0; u < i; u++)
                    {
                        AdornmentEntry data = spelling[u];
                        if (data.TextMarker == marker)
                        {
                            this.OnWordCleared(data);
                            bool removed = spelling.Remove(data);
                            return;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Entries within the span only raise WordCleared; they stay in pendingWords and
        /// WordAdornments here. All matches are gathered before any event is raised, so a handler
        /// that changes the file's list does not disturb the scan.
        /// </summary>
        public void ClearSpellingWordsInSpan(string filePath, int startLine, int startColumn, int endLine, int lineDiff)
        {
            if (this.pendingWords.ContainsKey(filePath))
            {
                List<AdornmentEntry> spelling = 
                this.pendingWords[filePath];
                if (spelling != null)
                {
                    int count = spelling.Count;
                    List<AdornmentEntry> removeSpelling = new List<AdornmentEntry>(count);
                    for (int i = 0; i < count; i++)
                    {
                        AdornmentEntry s = spelling[i];
                        if (s.IsWithinSpan(startLine, startColumn, endLine, lineDiff))
                        {
                            removeSpelling.Add(s);
                        }
                    }
                    int j = removeSpelling.Count;
                    for (int i = 0; i < j; i++)
                    {
                        this.OnWordCleared(removeSpelling[i]);
                    }
                }
            }
        }
        /// <summary>
        /// Clears a s spelling word from the image layer.
        /// </summary>
        /// <param name="wordElement">The wordElement.</param>
        private void RemoveSpellingWord(WordElement wordElement)
        {
            {
                // Remove returns false when the element is absent, for example when the lock in
                // AddSpellingWord was busy and the add was skipped.
                bool removed = this.WordAdornments.Remove(
                                        wordElement); // not always in
                string file = wordElement.SourceLine.SourceFile.FullName;
                // now we have to remove the old element from the fileSpelling list in pendingWords
                if (this.pendingWords.ContainsKey(file))
                {
                    List<AdornmentEntry> spellingList = 
                    this.pendingWords[file];
                    List<AdornmentEntry> newList = new List<AdornmentEntry>(spellingList.Count);
                    if (spellingList != null)
                    {
                        for (int i = spellingList.Count, u = 0; u < i; u++)
                        {
                            AdornmentEntry spelling = spellingList[u];
                            // Matched by reference, so a different instance that only equals
                            // wordElement stays in the list. WordAdornments, by contrast, finds
                            // keys through Equals and GetHashCode.
                            if ((object)spelling.WordElement != (object)wordElement)
                            {
                                // save the data because we need the marker later
                                newList.Add(spelling);
                            }
                        }
                    }
                    // The list is replaced rather than edited in place, and the key stays even
                    // when no entries remain.
                    this.pendingWords[file] = newList;
                }
            }
        }
    }
}
