namespace DocumentationMaintenance
{
    using System;
    using System.Collections.Generic;
    using System.Text;
    using System.Threading;
    using TalreLio.CodeObjectModel.Reflection;
    using TalreLio.Core.ExceptionHandling;
    using TalreLio.Core.Services;
    using TalreLio.Core.Wrappers;
    using TalreLio.Util;

    /// <summary>
    /// Manages the queue of source files the documentation maintenance (editor hints) checks, one
    /// DocumentationMaintenanceWorker per file, as PreviewCommentWorkersPool does for the preview.
    /// A file is checked again only when its text changed since its last check.
    /// </summary>
    class DocumentationMaintenanceWorkersPool // singleton
    {
        static DocumentationMaintenanceWorkersPool _instance;

        static readonly object _instanceLockObject = new object();

        // 1-MB for each file's text
        static StringBuilder _textBuffer = new StringBuilder(1024 * 1024);

        DocumentationMaintenanceService _workerService;
        DocumentationMaintenanceWorker _currentItem;
        bool _isProcessing;
        bool _stop;

        /// <summary>
        /// Maps each project file to the FNV-64 hash of the text it had when last checked.
        /// </summary>
        readonly IDictionary<IProjectFile, long> _fileHashes = new Dictionary<IProjectFile, long>();

        /// <summary>
        /// Pending workers in processing order; prioritized files are added at the front.
        /// </summary>
        readonly LinkedList<DocumentationMaintenanceWorker> _workers = new LinkedList<DocumentationMaintenanceWorker>();

        public DocumentationMaintenanceWorkersPool()
        {
            _workerService = new DocumentationMaintenanceService();
            _workerService.InitializeService();
        }

        public static DocumentationMaintenanceWorkersPool Instance()
        {
            if (_instance == null)
            {
                _instance = new DocumentationMaintenanceWorkersPool();
            }
            return _instance;
        }

        public DocumentationMaintenanceService Workers()
        {
            return _workerService;
        }

        public bool IsRunning()
        {
            return _isProcessing;
        }

        /// <summary>
        /// Stops the workers of the current instance and releases it.
        /// </summary>
        public void DisposeInstance()
        {
            lock (_instanceLockObject)
            {
                if (_instance != null)
                {
                    _instance.Stop();
                }
                _instance = null;
            }
        }

        /// <summary>
        /// Cancels all queued workers, clears the cache and starts over with a new service.
        /// </summary>
        public void Reset()
        {
            lock (_workers)
            {
                foreach (DocumentationMaintenanceWorker worker in _workers)
                {
                    worker.Cancel();
                }
            }
            ClearCache();
            Stop();
            _workerService = new DocumentationMaintenanceService();
            _workerService.InitializeService();
            _stop = false;
        }

        /// <summary>
        /// Resets the stored text hash of the file so that it is checked again.
        /// </summary>
        public void ResetFileHash(IProjectFile projectFile)
        {
            if (projectFile == null)
            {
                return;
            }
            lock (_fileHashes)
            {
                if (_fileHashes.ContainsKey(projectFile))
                {
                    _fileHashes[projectFile] = 0;
                }
            }
        }

        /// <summary>
        /// The workers run only while maintenance can run and the editor hints are on.
        /// </summary>
        private static bool IsEnabled()
        {
            return DocumentationMaintenanceService.CanRunMaintenance() && DocumentationMaintenanceService.IsEditorHintEnabled();
        }

        /// <summary>
        /// Queues all the files of the named project.
        /// </summary>
        public void AddProjectFiles(string projectName, bool prioritize, bool clearCache)
        {
            if (!IsEnabled())
            {
                return;
            }
            IProjectService projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
            if (projectService == null || projectService.CurrentOpenSolution == null)
            {
                return;
            }
            IProject project = projectService.CurrentOpenSolution.GetProjectByProjectName(projectName);
            if (project == null || project.ProjectFiles == null)
            {
                return;
            }
            ProjectFileListDictionary projectFiles = project.ProjectFiles;
            for (int i = 0; i < projectFiles.Count; i++)
            {
                if (projectFiles[i] != null)
                {
                    AddFile(projectFiles[i].FullName, prioritize, clearCache);
                }
            }
        }

        /// <summary>
        /// When a project file is closed or renamed, its hash entry is removed.
        /// </summary>
        public void RemoveFileFromCache(IProjectFile projectFile)
        {
            if (projectFile == null)
            {
                return;
            }
            lock (_fileHashes)
            {
                _fileHashes.Remove(projectFile);
            }
        }

        public void ClearCache()
        {
            lock (_fileHashes)
            {
                _fileHashes.Clear();
            }
        }

        /// <summary>
        /// Clears the cache and queues all open documents.
        /// </summary>
        public void AddOpenDocuments()
        {
            ClearCache();
            try
            {
                IAmbienceAddInService ambienceAddInService = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
                if (ambienceAddInService != null && ambienceAddInService.ApplicationObject != null)
                {
                    foreach (EnvDTE.Document document in DTEWrapper.GetDocuments(ambienceAddInService.ApplicationObject))
                    {
                        AddFile(document.FullName, false);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Queues a worker for the given regions of the file.
        /// </summary>
        public void AddFileRegions(string fileName, RegionCollection regions)
        {
            if (!IsEnabled() || regions == null || _stop)
            {
                return;
            }
            lock (_workers)
            {
                _workers.AddLast(new DocumentationMaintenanceWorker(fileName, regions));
            }
        }

        public void AddFile(string fileName, bool prioritize)
        {
            AddFile(fileName, prioritize, false);
        }

        /// <summary>
        /// Queues the file (first when prioritized). A file being checked when another one comes
        /// is cancelled and queued again; clearCache clears the hashes of all files first.
        /// </summary>
        public void AddFile(string fileName, bool prioritize, bool clearCache)
        {
            // Only the hints setting is checked here, as PreviewCommentWorkersPool.AddFile does.
            if (!DocumentationMaintenanceService.IsEditorHintEnabled() || _stop || !DocumentLocator.TryOpenDocument(fileName) || IsFileQueued(fileName))
            {
                return;
            }
            UnhandledExceptionManager.LogHandler(String.Format("DocumentationMaintenanceWorkersPool: AddFile '{0}'", fileName));
            if (clearCache)
            {
                ClearCache();
            }
            lock (_workers)
            {
                if (_currentItem != null && _isProcessing && String.Compare(_currentItem.FileName, fileName, StringComparison.CurrentCultureIgnoreCase) != 0)
                {
                    _currentItem.Cancel();
                    RemoveFileFromCache(_currentItem.CurrentProjectFile);
                    _workerService = new DocumentationMaintenanceService();
                    _workerService.InitializeService();
                    _workers.AddLast(new DocumentationMaintenanceWorker(_currentItem.FileName));
                }
                if (prioritize)
                {
                    _workers.AddFirst(new DocumentationMaintenanceWorker(fileName));
                }
                else
                {
                    _workers.AddLast(new DocumentationMaintenanceWorker(fileName));
                }
            }
        }

        /// <summary>
        /// Runs the queued workers on the calling thread until the queue is empty or Stop is
        /// requested; a file whose text is unchanged since its last check is skipped.
        /// </summary>
        public void Start()
        {
            if (_isProcessing || !IsEnabled())
            {
                return;
            }
            try
            {
                _isProcessing = true;
                while (!_stop)
                {
                    DocumentationMaintenanceWorker workItem;
                    lock (_workers)
                    {
                        if (_workers.Count == 0)
                        {
                            return;
                        }
                        workItem = _workers.First.Value;
                        _workers.RemoveFirst();
                    }
                    IProjectFile projectFile = workItem.CurrentProjectFile;
                    if (projectFile == null || workItem.IsRunning)
                    {
                        continue;
                    }
                    projectFile.GetText(_textBuffer);
                    long hash = FNV64.GetHash(_textBuffer.ToString());
                    bool changed;
                    lock (_fileHashes)
                    {
                        long known;
                        changed = !_fileHashes.TryGetValue(projectFile, out known) || known != hash;
                        _fileHashes[projectFile] = hash;
                    }
                    if (changed)
                    {
                        _currentItem = workItem;
                        workItem.Run(_workerService);
                    }
                }
            }
            catch (Exception ex)
            {
                UnhandledExceptionManager.LogExceptionHandler("DocumentationMaintenanceWorkersPool->Start", ex);
            }
            finally
            {
                _currentItem = null;
                _isProcessing = false;
            }
        }

        /// <summary>
        /// Drops the queued workers; nothing is queued again until Reset.
        /// </summary>
        public void Stop()
        {
            _stop = true;
            lock (_workers)
            {
                _workers.Clear();
            }
        }

        /// <summary>
        /// True when a worker for the whole file (no regions) is queued.
        /// </summary>
        private bool IsFileQueued(string fileName)
        {
            lock (_workers)
            {
                foreach (DocumentationMaintenanceWorker worker in _workers)
                {
                    if (worker.Regions == null && String.Compare(worker.FileName, fileName, StringComparison.CurrentCultureIgnoreCase) == 0)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
