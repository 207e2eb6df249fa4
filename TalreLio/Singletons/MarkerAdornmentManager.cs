/*
 * Keeps editor-wide state for code-analysis violation markers: it records each marker by exact
 * location and groups markers per file path, split by whether a rule is attached. AddTextView
 * creates one MarkerFileAdornment per opened file and hooks its Changed event so that closing the
 * file drops that file's adornment and groups. The Add, Clear and Remove methods change these maps
 * and raise ViolationRemoved once per marker they drop or target. StateChanged and
 * RefreshRequested are relayed to listeners. The single shared instance comes from Instance().
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.Text.Outlining;
using Microsoft.VisualStudio.TextManager.Interop;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;
using TalreLio.CodeItRight;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeObjectModel.Reflection;

namespace Singletons
{
    internal sealed class MarkerAdornmentManager
    {
        internal event MarkerAdornmentManager.StateChangedHandler StateChanged;
        internal event MarkerAdornmentManager.StateChangedHandler RefreshRequested;
        internal event MarkerAdornmentManager.ViolationHandler ViolationRemoved;
        /// <summary>
        /// Keyed by location equality, so a second marker at an equal location replaces the first
        /// instead of sitting beside it; the initial capacity of 1000 only presizes the table.
        /// </summary>
        private Dictionary<ViolationLocation, ViolationMarker> violationsByLocation = new Dictionary<ViolationLocation, ViolationMarker>(1000);
        /// <summary>
        /// The three path-keyed maps share StringComparer.OrdinalIgnoreCase, so a path
        /// must match under that comparer for add, clear and close to find the same entry.
        /// </summary>
        private Dictionary<string, MarkerFileAdornment> adornments = new Dictionary<string, MarkerFileAdornment>(10, StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Markers whose rule was non-null when added, grouped by file path; the getter exposes
        /// this map typed as a plain Dictionary.
        /// </summary>
        private ObservableDictionary<string, System.Collections.Generic.List<ViolationMarker>> violationsByFile = new ObservableDictionary<string, List<ViolationMarker>>(50, StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Markers added with a null rule, grouped by file path the same way.
        /// </summary>
        private ObservableDictionary<string, System.Collections.Generic.List<ViolationMarker>> violationsWithoutView = new ObservableDictionary<string, List<ViolationMarker>>(50, StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// A Windows Forms timer, so its Tick handlers run on the UI thread; every AddTextView call
        /// reuses this one timer.
        /// </summary>
        private Timer timer = new Timer();

        /// <summary>
        /// Created during static initialization, so every caller of Instance() shares the same maps
        /// and events.
        /// </summary>
        private static MarkerAdornmentManager instance = new MarkerAdornmentManager();

        public static MarkerAdornmentManager Instance()
        {
            return MarkerAdornmentManager.instance;
        }

        internal Dictionary<string, List<ViolationMarker>> ViolationsByFile
        {
            get
            {
                return this.violationsByFile;
            }
        }

        internal Dictionary<string, List<ViolationMarker>> ViolationsWithoutView
        {
            get
            {
                return violationsWithoutView;
            }
        }

        internal Dictionary<string, MarkerFileAdornment> Adornments
        {
            get
            {
                return adornments;
            }
        }

        public void AddTextView(IWpfTextView txtView, IOutliningManagerService outlineMgr)
        {
            // Nothing is tracked until the package service exists and its provider reports Loaded;
            // earlier calls return with no adornment created.
            IPackageService packageService = (IPackageService)ServiceManager.Services.GetService(typeof(IPackageService));
            if (packageService == null || !((VsPackage)packageService.ServiceProvider).Loaded)
            {
                return;
            }
            string text = MarkerFileAdornment.GetFilePath(txtView);
            UnhandledExceptionManager.LogHandler(string.Format("MarkerAdornmentManager->AddTextView for '{0}'", text));
            // One adornment per path (compared ignoring case), so a second view on the same file
            // is ignored.
            if (adornments.ContainsKey(text))
            {
                return;
            }
            MarkerFileAdornment fileAdornment = new MarkerFileAdornment(txtView, this, outlineMgr);
            // The adornment's Changed event is treated as a close notice that removes this path
            // from all three maps.
            fileAdornment.Changed += new EventHandler(this.OnFileAdornmentClosed);
            this.adornments.Add(text, fileAdornment);
            this.timer.Interval = 1000;
            // Set to null first so the lambda can capture its own variable and unhook itself from
            // the shared timer.
            EventHandler tickHandler = null;
            tickHandler = delegate(object o, System.EventArgs e)
            {
                try
                {
                    // The timer keeps ticking each 1000 ms until the view's WPF element exists;
                    // only then is the timer stopped and StateChanged raised once for this view.
                    if (txtView != null && txtView.VisualElement != null)
                    {
                        ((Timer)o).Stop();
                        this.timer.Tick -= tickHandler;
                        RaiseStateChanged(System.EventArgs.Empty);
                    }
                }
                catch (Exception ex)
                {
                    UnhandledExceptionManager.LogExceptionHandler("AddTextView: ", ex);
                }
            };
            this.timer.Tick += tickHandler;
            this.timer.Start();
        }

        public void OnStateChanged()
        {
            RaiseStateChanged(System.EventArgs.Empty);
        }

        public void OnRefreshRequested()
        {
            RaiseRefreshRequested(System.EventArgs.Empty);
        }

        public void AddMarkerViolation(IRule rule, string filePath, int startLine, int startColumn, int endLine, int endColumn, IVsTextLineMarker marker)
        {
            try
            {
                ViolationLocation location = new ViolationLocation(rule, filePath, startLine, startColumn, endLine, endColumn);
                ViolationMarker markerViolation = new ViolationMarker(rule, location, marker);
                // TryEnter does not wait: if another thread holds the lock, the location map is
                // left unchanged and execution goes straight to grouping.
                if (System.Threading.Monitor.TryEnter(this.violationsByLocation))
                {
                    try
                    {
                        // For a duplicate location, the old entry is removed from the location map
                        // and filtered out of its group before the new marker is stored.
                        if (violationsByLocation.ContainsKey(location))
                        {
                            RemoveExistingLocation(location);
                        }
                        this.violationsByLocation[location] = markerViolation;
                    }
                    finally
                    {
                        System.Threading.Monitor.Exit(this.violationsByLocation);
                    }
                }
                // A null rule routes the marker to the without-view groups; any other rule routes
                // it to the by-file groups.
                if (rule != null)
                {
                    this.AddToGroup(filePath, markerViolation, this.violationsByFile);
                }
                else
                {
                    this.AddToGroup(filePath, markerViolation, this.violationsWithoutView);
                }
            }
            catch (Exception ex)
            {
                UnhandledExceptionManager.LogExceptionHandler("MarkerAdornmentManager->AddMarkerViolation", ex);
            }
        }

        public void ClearMarkerViolationsInFile(string filePath)
        {
            UnhandledExceptionManager.LogHandler(string.Format("MarkerAdornmentManager->ClearMarkerViolationsInFile '{0}'", filePath));
            // Listeners get ViolationRemoved for each marker in the file before the whole path
            // entry is dropped; violationsByLocation is left untouched here.
            if (this.violationsByFile.ContainsKey(filePath))
            {
                List<ViolationMarker> list = this.violationsByFile[filePath];
                if (list != null)
                {
                    int count = list.Count;
                    for (int i = 0; i < count; i++)
                    {
                        ViolationMarker markerViolation = list[i];
                        this.RaiseViolationRemoved(markerViolation);
                    }
                }
                bool flag = this.violationsByFile.Remove(filePath);
            }
        }

        /// <summary>
        /// Clears only markers that carry a Violation; with a null region every such marker is
        /// notified and the file entry removed, otherwise only markers that intersect the region
        /// are notified and the rest kept.
        /// </summary>
        public void ClearMarkerViolationsInFile(string filePath, IRegion region)
        {
            UnhandledExceptionManager.LogHandler(string.Format("MarkerAdornmentManager->ClearMarkerViolationsInFile '{0}'", filePath));
            IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
            if (this.violationsByFile.ContainsKey(filePath))
            {
                List<ViolationMarker> list = this.violationsByFile[filePath];
                List<ViolationMarker> list2 = new List<ViolationMarker>(list.Count);
                // When no adornment is registered for the path, nothing is notified or removed
                // even if the file has markers.
                if (!adornments.ContainsKey(filePath))
                {
                    return;
                }
                if (list != null)
                {
                    int j = list.Count;
                    for (int num = 0; num < j; num++)
                    {
                        ViolationMarker markerViolation = list[num];
                        if (markerViolation.Violation != null)
                        {
                            if (region == null)
                            {
                                this.RaiseViolationRemoved(markerViolation);
                            }
                            else
                            {
                                IRegion region2 = parserService.CreateRegion(region.StartLine, region.StartColumn, -1, region.EndLine, region.EndColumn, -1);
                                if (region2.IsIntersectRegion(markerViolation.GetStartLine(), markerViolation.GetStartIndex(), markerViolation.GetEndLine(), markerViolation.GetEndIndex()))
                                {
                                    this.RaiseViolationRemoved(markerViolation);
                                }
                                else
                                {
                                    list2.Add(markerViolation);
                                }
                            }
                        }
                        else
                        {
                            // Markers without a Violation always survive a region clear; with a
                            // null region they are still discarded along with the entry below.
                            list2.Add(markerViolation);
                        }
                    }
                }
                if (region == null)
                {
                    bool flag = this.violationsByFile.Remove(filePath);
                    return;
                }
                // The kept markers replace the old list as a new list object, so references to the
                // previous list do not see the change.
                this.violationsByFile[filePath] = list2;
            }
        }

        public void ClearAll()
        {
            // The location map decides emptiness; when it is empty, the group maps are not cleared
            // and StateChanged is not raised.
            if (violationsByLocation.Count == 0)
            {
                return;
            }
            this.violationsByLocation.Clear();
            this.violationsByFile.Clear();
            this.violationsWithoutView.Clear();
            // Each open adornment is reset but kept registered, so views stay tracked after a full
            // clear.
            foreach (MarkerFileAdornment current in this.adornments.Values)
            {
                current.Reset();
            }
            RaiseStateChanged(System.EventArgs.Empty);
        }

        public void RemoveViolation(string filePath, IVsTextLineMarker marker)
        {
            if (this.violationsByFile.ContainsKey(filePath))
            {
                List<ViolationMarker> list = this.violationsByFile[filePath];
                if (list != null)
                {
                    int count = list.Count;
                    for (int i = 0; i < count; i++)
                    {
                        ViolationMarker markerViolation = list[i];
                        // Matches by reference to the editor marker, and only the first match is
                        // notified and removed; the break also stops the loop before it could
                        // index past the shortened list.
                        if (markerViolation.TextMarker == marker)
                        {
                            this.RaiseViolationRemoved(markerViolation);
                            bool flag = list.Remove(markerViolation);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Works only on the without-view groups. Matches are collected first and removed in a
        /// second pass, so the list is never changed while being indexed; for example, with [A, B,
        /// C] and B inside the span, B is removed and then notified.
        /// </summary>
        public void RemoveViolationsInRange(string filePath, int startLine, int startColumn, int endLine, int endColumn)
        {
            if (this.violationsWithoutView.ContainsKey(filePath))
            {
                List<ViolationMarker> list = this.violationsWithoutView[filePath];
                if (list != null)
                {
                    int num = list.Count;
                    List<ViolationMarker> list2 = new List<ViolationMarker>(num);
                    for (int i = 0; i < num; i++)
                    {
                        ViolationMarker markerViolation = list[i];
                        if (markerViolation.ContainsSpan(startLine, startColumn, endLine, endColumn))
                        {
                            list2.Add(markerViolation);
                        }
                    }
                    int count = list2.Count;
                    for (int j = 0; j < count; j++)
                    {
                        bool flag = list.Remove(list2[j]);
                        this.RaiseViolationRemoved(list2[j]);
                    }
                }
            }
        }

        /// <summary>
        /// Looks at the by-file groups and raises ViolationRemoved for each marker inside the span
        /// without changing the list or the location map.
        /// </summary>
        public void RemoveViolationsInSpan(string filePath, int startLine, int startColumn, int endLine, int endColumn)
        {
            if (this.violationsByFile.ContainsKey(filePath))
            {
                List<ViolationMarker> list = this.violationsByFile[filePath];
                if (list != null)
                {
                    int num = list.Count;
                    List<ViolationMarker> list2 = new List<ViolationMarker>(num);
                    for (int i = 0; i < num; i++)
                    {
                        ViolationMarker markerViolation = list[i];
                        if (markerViolation.ContainsSpan(startLine, startColumn, endLine, endColumn))
                        {
                            list2.Add(markerViolation);
                        }
                    }
                    int count = list2.Count;
                    for (int j = 0; j < count; j++)
                    {
                        this.RaiseViolationRemoved(list2[j]);
                    }
                }
            }
        }

        private void OnFileAdornmentClosed(object sender, System.EventArgs e)
        {
            try
            {
                // The sender is expected to be the file path string; any other sender type throws
                // InvalidCastException, which is caught and logged below.
                string key = (string)sender;
                if (this.adornments.ContainsKey(key))
                {
                    bool flag = this.adornments.Remove(key);
                }
                // Goes through the public properties, which return the same ObservableDictionary
                // instances as the fields.
                if (this.ViolationsByFile.ContainsKey(key))
                {
                    bool flag2 = this.ViolationsByFile.Remove(key);
                }
                if (this.ViolationsWithoutView.ContainsKey(key))
                {
                    bool flag3 = this.ViolationsWithoutView.Remove(key);
                }
            }
            catch (Exception ex)
            {
                UnhandledExceptionManager.LogExceptionHandler("MarkerAdornmentManager->FileAdornment_Closed", ex);
            }
        }

        private void RaiseStateChanged(System.EventArgs a)
        {
            // The null check skips raising when no listener is attached.
            if (this.StateChanged != null)
            {
                this.StateChanged(this, a);
            }
        }

        private void RaiseRefreshRequested(System.EventArgs a)
        {
            if (this.RefreshRequested != null)
            {
                this.RefreshRequested(this, a);
            }
        }

        private void RaiseViolationRemoved(ViolationMarker a)
        {
            if (this.ViolationRemoved != null)
            {
                this.ViolationRemoved(a);
            }
        }

        /// <summary>
        /// Chooses the group to filter from whether the location's Violation is non-null, then
        /// rebuilds that file's list without any marker at an equal location.
        /// </summary>
        private void RemoveExistingLocation(ViolationLocation a)
        {
            bool flag = this.violationsByLocation.Remove(a);
            string fileName = a.FileName;
            if (a.Violation != null)
            {
                this.RemoveFromGroup(fileName, a, this.violationsByFile);
                return;
            }
            this.RemoveFromGroup(fileName, a, this.violationsWithoutView);
        }

        private void AddToGroup(string filePath, ViolationMarker markerViolation, Dictionary<string, List<ViolationMarker>> groups)
        {
            // Like the location lock, TryEnter does not wait; if the group map is already locked,
            // the marker is not added to any group.
            if (System.Threading.Monitor.TryEnter(groups))
            {
                try
                {
                    // The first marker for a path creates its list; later markers append to it.
                    if (groups.ContainsKey(filePath))
                    {
                        groups[filePath].Add(markerViolation);
                    }
                    else
                    {
                        List<ViolationMarker> list = new List<ViolationMarker>();
                        list.Add(markerViolation);
                        groups[filePath] = list;
                    }
                }
                finally
                {
                    System.Threading.Monitor.Exit(groups);
                }
            }
        }

        /// <summary>
        /// Builds a new list rather than editing in place: for [A, B, C] where B's location equals
        /// the argument, the path is remapped to a new [A, C].
        /// </summary>
        private void RemoveFromGroup(string filePath, ViolationLocation location, Dictionary<string, List<ViolationMarker>> groups)
        {
            if (groups.ContainsKey(filePath))
            {
                List<ViolationMarker> list = groups[filePath];
                List<ViolationMarker> list2 = new List<ViolationMarker>(list.Count);
                if (list != null)
                {
                    int count = list.Count;
                    for (int i = 0; i < count; i++)
                    {
                        ViolationMarker markerViolation = list[i];
                        if (!location.Equals(markerViolation.Location))
                        {
                            list2.Add(markerViolation);
                        }
                    }
                }
                groups[filePath] = list2;
            }
        }

        /// <summary>
        /// Signature of ViolationRemoved listeners, which receive the dropped marker itself rather
        /// than a sender and event args.
        /// </summary>
        internal delegate void ViolationHandler(ViolationMarker markerViolation);

        /// <summary>
        /// Shared by StateChanged and RefreshRequested, both raised with this manager as sender and
        /// EventArgs.Empty.
        /// </summary>
        internal delegate void StateChangedHandler(object sender, EventArgs e);
    }
}
