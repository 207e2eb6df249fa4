/*
 * Keeps a queue of per-file preview workers and drains it in Start. For each file, Start hashes
 * the current text and runs the worker only when that hash differs from the one recorded on the
 * previous pass. Files enter the queue through AddFile, AddFileRegions, AddProject and
 * AddOpenDocuments. AddFile can cancel the file now being processed, drop its hash and requeue it
 * behind the new one. The queue and the hash table are guarded with Monitor.TryEnter, so a
 * contended lock makes an operation skip and log rather than wait, and Stop sets a flag that Start
 * and the Add methods obey until Reset builds a fresh XmlCommentService. DocumentationMarkerClient
 * is a text marker client whose callbacks do nothing and report success.
 */
namespace DocumentationMaintenance
{
    using EnvDTE;
    using EnvDTE80;
    using Microsoft.VisualStudio;
    using Microsoft.VisualStudio.Text;
    using Microsoft.VisualStudio.Text.Editor;
    using Microsoft.VisualStudio.TextManager.Interop;
    using Microsoft.VisualStudio.Shell.Interop;
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Text;
    using TalreLio.CodeObjectModel.Reflection;
    using TalreLio.Core.ExceptionHandling;
    using TalreLio.Core.Services;
    using TalreLio.Core.Wrappers;
    using TalreLio.GhostDoc.DocumentationMaintenance;
    using TalreLio.Util;
    using System.Threading;

    /// <summary>
    /// Manages a pool of workers which operate on a queue of source files holding documented code elements.
    /// </summary>
    class PreviewCommentWorkersPool // singleton
    {
        #region Fields
        /// <summary>
        /// The single shared pool, returned by Instance and set back to null by ReleaseInstance.
        /// </summary>
        static PreviewCommentWorkersPool _instance;

        /// <summary>
        /// Service handed to each worker's Execute; it is replaced by Reset and whenever AddFile
        /// cancels a running file.
        /// </summary>
        XmlCommentService _workerService;
        /// <summary>
        /// Worker whose Execute is running inside Start, or null outside a Start pass; AddFile
        /// compares its file name with a newly added one to decide whether to interrupt it.
        /// </summary>
        PreviewCommentWorker _currentItem;
        /// <summary>
        /// True while Start is draining the queue; it makes a second Start call return at once, and
        /// AddFile's cancel path acts only while it is set.
        /// </summary>
        bool _isProcessing = false;
        /// <summary>
        /// Set by Stop and cleared only by Reset; while set, Start leaves its loop at the next
        /// check and AddFile and AddFileRegions queue nothing.
        /// </summary>
        bool _stop = false;

        /// <summary>
        /// Last text hash seen per project file, and also the lock object for itself. Start runs a
        /// worker only when the file has no entry or its hash changed. The 0 written by
        /// ClearFileTimestamp makes the next comparison differ unless the text itself hashes to 0.
        /// </summary>
        IDictionary<IProjectFile, long> _fileHashes = new Dictionary<IProjectFile, long>();

        /// <summary>
        /// Pending workers, and also their own lock object; the head is the next one Start handles,
        /// and a prioritized AddFile puts its worker at the head.
        /// </summary>
        LinkedList<PreviewCommentWorker> _documentationMaintenanceWorkers
            = new LinkedList<PreviewCommentWorker>();

        // 1-MB for each file's text 
        static StringBuilder _textBuffer = new StringBuilder(1024 * 1024);

        /// <summary>
        /// Lock taken by ReleaseInstance around stopping and clearing the shared pool.
        /// </summary>
        static object _instanceLockObject = new object();

        #endregion

        #region Constructors

        /// <summary>
        /// Creates and initializes the service given to workers; the same two calls are repeated in
        /// Reset and AddFile whenever the service is replaced.
        /// </summary>
        public PreviewCommentWorkersPool()
        {
            _workerService = new XmlCommentService();
            _workerService.InitializeService();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Creates the shared pool on first use and returns that same object until ReleaseInstance
        /// sets it to null, after which the next call builds a new pool with a new service.
        /// </summary>
        public static PreviewCommentWorkersPool Instance()
        {
            {
                if (_instance == null)
                {
                    _instance = new PreviewCommentWorkersPool();
                }

                return _instance;
            }
        }

        public XmlCommentService Services
        {
            get { return _workerService; }
        }

        public bool IsWorking
        {
            get { return _isProcessing; }
        }

        public bool IsStopped
        {
            get { return _stop; }
        }

        #endregion
        #region Always-Lights

        /// <summary>
        /// Stop the workers of the current instance and release it.
        /// </summary>
        public void ReleaseInstance()
        {
            // If the lock is free, the shared pool is stopped and the reference cleared, so the
            // next Instance call builds a new pool. If another caller holds the lock, the pool is
            // only stopped, with any exception swallowed, and the reference stays in place.
            if (_instance != null)
            {
                if (Monitor.TryEnter(_instanceLockObject))
                {
                    try
                    {
                        // Checked again inside the lock because another caller may have released
                        // the instance between the outer check and taking the lock.
                        if (_instance != null)
                        {
                            _instance.Stop();
                        }

                        _instance = null;
                    }
                    finally
                    {
                        Monitor.Exit(_instanceLockObject);
                    }
                }
                else
                {
                    try
                    {
                        _instance.Stop();
                    }
                    catch (Exception)
                    { }
                }
            }
        }

        /// <summary>
        /// Cancel all queued workers, clear the cache and start over with a new service.
        /// </summary>
        public void Reset()
        {
            if (_workerService != null)
            {
                bool isBusy = _workerService.IsBusy;
            }

            // Queued workers are cancelled before Stop empties the list.
            if (_documentationMaintenanceWorkers != null)
            {
                foreach (PreviewCommentWorker worker in _documentationMaintenanceWorkers)
                {
                    worker.Cancel();
                }
            }

            // Dropping every hash makes each file queued afterwards run its worker once, even if
            // its text is unchanged.
            ClearCache();
            Stop();

            // _stop is cleared only after the new service is ready, so AddFile and AddFileRegions
            // refuse work from the Stop call until this point.
            _workerService = new XmlCommentService();
            _workerService.InitializeService();

            _stop = false;
        }

        /// <summary>
        /// Reset the stored text hash of the file so that it is processed again.
        /// </summary>
        public void ClearFileTimestamp(IProjectFile projectFile)
        {
            // Only an existing entry is changed; a file with no entry is already treated as new by
            // Start. If the lock is contended, the call does nothing and logs nothing.
            if (projectFile != null)
	        {
                if (Monitor.TryEnter(_fileHashes))
                {
                    try
                    {
                        if (_fileHashes != null && _fileHashes.ContainsKey(projectFile))
                        {
                            _fileHashes[projectFile] = 0;
                        }
                    }
                    finally
                    {
                        Monitor.Exit(_fileHashes);
                    }
                }
            }
        }

        /// <summary>
        /// Check to see if Always-Light enabled. 
        /// </summary>
        /// <returns></returns>
        private bool IsAlwaysLightEnabeld()
        {
            if (XmlCommentService.AreServicesAvailable())
            {
                return XmlCommentService.IsRealtimePreviewEnabled();
            }

            return false;
        }

        /// <summary>
        /// Queue all the files of a project to enable the always-light 
        /// within that project only (on demand basis).
        /// </summary>
        /// <param name="currentProjectName"></param>
        /// <param name="checkPreviewRegions"></param>
        /// <param name="checkCheckoutStatus"></param>
        public void AddProject(string currentProjectName, bool checkPreviewRegions, bool checkCheckoutStatus)
        {
            // Does nothing unless realtime preview is enabled, a solution is open and the named
            // project exists; each non-null project file is then passed to AddFile.
            // checkPreviewRegions becomes AddFile's prioritize argument and checkCheckoutStatus
            // its checkFileWorkItemRegions, so when the latter is true every file added clears the
            // whole hash cache again.
            if (!IsAlwaysLightEnabeld())
            {
                return;
            }

            IProjectService projService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));

            if (projService != null)
            {
                if (null != projService.CurrentOpenSolution)
                {
                    // Get the current project object.
                    IProject currProject = projService.CurrentOpenSolution.GetProjectByProjectName(currentProjectName);

                    if (null != currProject)
                    {
                        // Get the current project files.
                        ProjectFileListDictionary projFiles = currProject.ProjectFiles;
                        if (null != projFiles)
                        {
                            int projFilesCount = projFiles.Count;

                            for (int i = 0; i < projFilesCount; i++)
                            {
                                IProjectFile projFile = projFiles[i];
                                if (null != projFile)
                                {
                                    this.AddFile(projFile.FullName, checkPreviewRegions, checkCheckoutStatus);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// When a project file is closed or renamed, remove the hash entry. 
        /// </summary>
        /// <param name="projectFile"></param>
        public void RemoveFileFromCache(IProjectFile projectFile)
        {
            // Without its hash, the file is treated as new the next time Start reaches it; on lock
            // contention the entry stays and a message is logged.
            if (Monitor.TryEnter(_fileHashes))
            {
                try
                {
                    if (_fileHashes.ContainsKey(projectFile))
                    {
                        _fileHashes.Remove(projectFile);
                    }
                }
                finally
                {
                    Monitor.Exit(_fileHashes);
                }
            }
            else
            {
                UnhandledExceptionManager.LogHandler("PreviewCommentWorkersPool->RemoveFileFromCache->_fileWorkers lock failed.");
            }
        }

        /// <summary>
        /// Empties the hash table so every file handled afterwards runs its worker once regardless
        /// of its text; skipped with a log message if the lock is contended.
        /// </summary>
        public void ClearCache()
        {
            if (Monitor.TryEnter(_fileHashes))
            {
                try
                {
                    _fileHashes.Clear();
                }
                finally
                {
                    Monitor.Exit(_fileHashes);
                }
            }
            else
            {
                UnhandledExceptionManager.LogHandler("PreviewCommentWorkersPool->ClearCache->_fileWorkers lock failed.");
            }
        }

        #region Always Light-related: AddOpenDocuments, Start, Stop, AddFile, AddFileRegions and CheckFileWorkItemRegions methods
        /// <summary>
        /// Clear the cache and queue all open documents.  
        /// </summary>
        public void AddOpenDocuments()
        {
            // Clearing first makes each open document run even if its text has not changed since
            // the last pass. Documents are queued at the back in enumeration order; any exception
            // from the DTE or AddFile ends the loop silently and keeps the documents queued so
            // far.
            ClearCache();

            try
            {
                IAmbienceAddInService ambienceAddInService =
                    (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
                if (null != ambienceAddInService)
                {
                    EnvDTE._DTE dte = ambienceAddInService.ApplicationObject;

                    if (null != dte)
                    {
                        System.Collections.IEnumerator enumerator = DTEWrapper.GetDocuments(dte).GetEnumerator();

                        try
                        {
                            while (enumerator.MoveNext())
                            {
                                EnvDTE.Document activeDocument = (EnvDTE.Document)enumerator.Current;

                                AddFile(activeDocument.FullName, false);
                            }
                        }
                        finally
                        {
                            // The non-generic enumerator may implement IDisposable, so it is
                            // disposed the way a foreach would dispose it.
                            System.IDisposable disposable = enumerator as System.IDisposable;

                            if (null != disposable)
                            {
                                disposable.Dispose();
                            }
                        }
                    }
                }
            }
            catch (Exception)
            { }   
        }

        /// <summary>
        /// Queue a worker for the file with the given collection of regions.
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="regions"></param>
        public void AddFileRegions(string fileName, RegionCollection regions)
        {
            // Queues a worker carrying the given regions at the back. Unlike AddFile, it neither
            // opens the document nor looks for an existing worker for the file, and a null regions
            // collection queues nothing.
            if (!IsAlwaysLightEnabeld())
            {
                return;
            }

            if (regions != null)
            {
                if (_stop)
                {
                    return;
                }

                if (Monitor.TryEnter(_documentationMaintenanceWorkers))
                {
                    try
                    {
                        _documentationMaintenanceWorkers.AddLast(new PreviewCommentWorker(fileName, regions));
                    }
                    finally
                    {
                        Monitor.Exit(_documentationMaintenanceWorkers);
                    }
                }
                else
                {
                    UnhandledExceptionManager.LogHandler("PreviewCommentWorkersPool->AddFileRegions->_workers lock failed.");
                }
            }
        }

        /// <summary>
        /// Adds a file to the queue of source files to be processed. If another file is currently being processed, 
        /// its worker is cancelled and queued again. 
        /// </summary>
        /// <param name="fileName">Name of the source file holding the documented code element.</param>
        /// <param name="prioritize">Whether the file is queued first.</param>
        public void AddFile(string fileName, bool prioritize)
        {
            // Leaves the hash cache intact.
            AddFile(fileName, prioritize, false);
        }

        /// <summary>
        /// Adds a file to the queue of source files to be processed. If another file is currently being processed, 
        /// its worker is cancelled and queued again.
        /// </summary>
        /// <param name="fileName">Name of the source file holding the documented code element.</param>
        /// <param name="prioritize">Whether the file is queued first.</param>
        /// <param name="checkFileWorkItemRegions">Whether the cache is cleared first.</param>
        public void AddFile(string fileName, bool prioritize, bool checkFileWorkItemRegions)
        {
            // The checks run in this order: preview enabled, pool not stopped, document can be
            // opened; only then is the queue searched for a duplicate.
            if (!XmlCommentService.IsRealtimePreviewEnabled())
            {
                return;
            }

            if (_stop)
            {
                return;
            }

            if (!DocumentLocator.TryOpenDocument(fileName))
            {
                return;
            }

            IHandledExceptionService logger = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));

            // If a whole-file worker (one without regions) for this name is already queued, the
            // call ends here and that worker keeps its place even for a prioritized call.
            // Region-only workers do not count as duplicates.
            if (CheckFileWorkItemRegions(fileName))
            {
                return;
            }

            if (logger != null)
            {
                logger.LogHandler(String.Format("PreviewCommentWorkersPool: AddFile '{0}'", fileName));
            }

            // Clears every file's hash, not only this file's, so every later worker runs
            // regardless of its text.
            if (checkFileWorkItemRegions) ClearCache();

            // The names are compared case-insensitively, so the same path in other casing does not
            // interrupt the current worker. For a different file, the running worker is cancelled
            // and its hash removed so Start processes it again, and a whole-file worker for it is
            // queued at the back. Later workers get the new service, while the cancelled Execute
            // keeps the reference it was passed.
            if (_currentItem != null && _isProcessing && String.Compare(_currentItem.GetFileName(), fileName, StringComparison.CurrentCultureIgnoreCase) != 0)
            {
                if (_workerService != null)
                {
                    bool result = _workerService.IsBusy;
                }

                _currentItem.Cancel();

                // The currently processed file will be in a pending state 
                // since it's not finished yet. It should be reparsed.

                RemoveFileFromCache(_currentItem.GetFirstProjectFile());

                _workerService = new XmlCommentService();
                _workerService.InitializeService();

                _documentationMaintenanceWorkers.AddLast(new PreviewCommentWorker(_currentItem.GetFileName()));
            }

            if (Monitor.TryEnter(_documentationMaintenanceWorkers))
            {
                try
                {
                    // Prioritized files go to the head and are handled next; with queue [A, B] and
                    // file X executing, adding C prioritized gives [C, A, B, X], because X was
                    // requeued at the back above.
                    if (prioritize)
                    {
                        _documentationMaintenanceWorkers.AddFirst(new PreviewCommentWorker(fileName));
                    }
                    else
                    {
                        _documentationMaintenanceWorkers.AddLast(new PreviewCommentWorker(fileName));
                    }
                }
                finally
                {
                    Monitor.Exit(_documentationMaintenanceWorkers);
                }
            }
            else
            {
                UnhandledExceptionManager.LogHandler("PreviewCommentWorkersPool->AddFile->_workers lock failed.");
            }
        }

        /// <summary>
        /// Start the worker thread. 
        /// </summary>
        public void Start()
        {
            // Runs on the caller's thread until the queue is empty, Stop is called or an exception
            // occurs.
            if (_isProcessing)
            {
                return;
            }

            // The workers run only while Always-Light is enabled.
            if (!IsAlwaysLightEnabeld())
            {
                return;
            }

            IHandledExceptionService logger = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));

            try
            {
                _isProcessing = true;

                // Each pass reads the head without removing it and removes it only once handled,
                // so a worker that AddFile puts at the head during an Execute is the next one
                // looked at.
                while (_documentationMaintenanceWorkers.Count > 0)
                {
                    // If work is cancelled....
                    if (_stop)
                    {
                        return;
                    }

                    var workItem = _documentationMaintenanceWorkers.First.Value;

                    // A null head is removed and the whole pass ends, leaving any remaining
                    // workers for the next Start call.
                    if (workItem == null)
                    {
                        RemoveFirstWorkItem();
                        return;
                    }

                    string fileName = workItem.GetFileName();
                    IProjectFile projectFile = workItem.GetFirstProjectFile();

                    // Items without a project file are skipped.
                    if (projectFile == null)
                    {
                        RemoveFirstWorkItem();
                        continue;
                    }

                    // The text is read into the shared static buffer and hashed; -1 is only a
                    // starting value that the hash replaces.
                    long currentHashCode = -1;
                    projectFile.GetText(_textBuffer);

                    if (_textBuffer != null)
                    {
                        currentHashCode = CalculateHash(_textBuffer);
                    }
                    else
                    {
                        RemoveFirstWorkItem();
                        continue;
                    }

                    bool added = false;

                    // added becomes true when the file has no entry or its hash changed, and the
                    // new hash is recorded. An equal hash leaves it false, so the worker is later
                    // dropped without running. On lock contention the loop retries the same head
                    // without removing it.
                    if (Monitor.TryEnter(_fileHashes))
                    {
                        try
                        {
                            if (_fileHashes.ContainsKey(projectFile))
                            {
                                if (currentHashCode != _fileHashes[projectFile])
                                {
                                    _fileHashes[projectFile] = currentHashCode;
                                    added = true;
                                }
                            }
                            else
                            {
                                _fileHashes.Add(projectFile, currentHashCode);
                                added = true;
                            }
                        }
                        finally
                        {
                            Monitor.Exit(_fileHashes);
                        }
                    }
                    else
                    {
                        UnhandledExceptionManager.LogHandler("PreviewCommentWorkersPool->Start->_fileWorkers lock failed.");
                        continue;
                    }

                    // A worker that reports itself running stays at the head and is looked at
                    // again on the next pass. Otherwise it is removed before Execute, and
                    // _currentItem is what lets AddFile find and cancel it meanwhile.
                    if (!workItem.GetIsRunning())
                    {
                        // the item is not running yet: take it off the queue
                        RemoveFirstWorkItem();

                        if (added)
                        {
                            _currentItem = workItem;

                            workItem.Execute(this._workerService);

                            if (null != logger)
                            {
                                // Memory is logged in whole megabytes; for example, 52,428,800
                                // bytes / 1,048,576 gives 50.
                                logger.LogHandler("PreviewCommentWorkersPool: finish, total memory = " + (GC.GetTotalMemory(false) / (1024 * 1024)));
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                if (null != logger)
                {
                    logger.LogExceptionHandler(ex);
                }
            }
            finally
            {
                // Reset on every exit, including the early returns for _stop and a null head, so
                // AddFile's cancel path does not act after Start has left.
                _currentItem = null;

                _isProcessing = false;
            }
        }

        /// <summary>
        /// Stop the worker thread. 
        /// </summary>
        public void Stop()
        {
            // The flag is set before the queue is cleared, so Add methods refuse new work from
            // this point. Clearing does not cancel a worker already executing; Start sees the flag
            // at its next loop check.
            _stop = true;

            if (Monitor.TryEnter(_documentationMaintenanceWorkers))
            {
                try
                {
                    _documentationMaintenanceWorkers.Clear();
                }
                finally
                {
                    Monitor.Exit(_documentationMaintenanceWorkers);
                }
            }
            else
            {
                UnhandledExceptionManager.LogHandler("Stop->_documentationMaintenanceWorkers lock failed.");
            }
        }

        /// <summary>
        /// 64-bit FNV hash of the whole text, so any edit, even whitespace, almost surely yields a
        /// different value and reruns the worker.
        /// </summary>
        private static long CalculateHash(StringBuilder text)
        {
            return FNV64.GetHash(text.ToString());
        }

        /// <summary>
        /// Removes the head only if the lock is free; otherwise the head stays and Start meets the
        /// same worker on its next pass.
        /// </summary>
        private void RemoveFirstWorkItem()
        {
            if (Monitor.TryEnter(_documentationMaintenanceWorkers))
            {
                try
                {
                    _documentationMaintenanceWorkers.RemoveFirst();
                }
                finally
                {
                    Monitor.Exit(_documentationMaintenanceWorkers);
                }
            }
        }

        /// <summary>
        /// Walks the whole queue and returns true only for a worker with the same name, compared
        /// case-insensitively, and no regions. When the lock is contended it returns false and
        /// AddFile goes on to queue the file.
        /// </summary>
        private bool CheckFileWorkItemRegions(string fileName)
        {
            if (_documentationMaintenanceWorkers != null)
            {
                if (Monitor.TryEnter(_documentationMaintenanceWorkers))
                {
                    try
                    {
                        LinkedListNode<PreviewCommentWorker> node = _documentationMaintenanceWorkers.First;

                        while (node != null)
                        {
                            PreviewCommentWorker maintenanceItem = node.Value;

                            if (String.Compare(maintenanceItem.GetFileName(), fileName, StringComparison.CurrentCultureIgnoreCase) == 0)
                            {
                                if (maintenanceItem.GetRegions() == null)
                                {
                                    return true;
                                }
                            }

                            node = node.Next;
                        }
                    }
                    finally
                    {
                        Monitor.Exit(_documentationMaintenanceWorkers);
                    }
                }
            }

            return false;
        }

        #endregion

        #endregion
    }

    /// <summary>
    /// Text marker client whose callbacks ignore their arguments. The command, tip text and marker
    /// change callbacks return S_OK without filling their output arrays, and TextView and Marker
    /// are plain slots set by callers.
    /// </summary>
    class DocumentationMarkerClient : IVsTextMarkerClient
    {
        IVsTextView _textView;
        IVsTextLineMarker _textMarker;
        DocumentationMaintenanceItem _maintenenceItem;

        public DocumentationMarkerClient(DocumentationMaintenanceItem item)
        {
            _maintenenceItem = item;
        }

        public IVsTextView TextView
        {
            get { return _textView; }
            set { _textView = value; }
        }

        public IVsTextLineMarker Marker
        {
            get { return _textMarker; }
            set { _textMarker = value; }
        }

        #region IVsTextMarkerClient Members

        public void MarkerInvalidated()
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

        public int GetTipText(IVsTextMarker pMarker, string[] pbstrText)
        {
            return VSConstants.S_OK;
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

        #endregion
    }
}
