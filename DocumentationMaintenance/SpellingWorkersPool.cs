using System;
using System.Collections.Generic;
using System.Threading;

using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;
using TalreLio.Core.Wrappers;

using EnvDTE;

using TalreLio.CodeObjectModel.Reflection;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Queue of SpellingWorker items that StartWorker runs one at a time. fileWorkers keeps the
    /// text hash from each file's last check, so a file whose text is unchanged is dequeued without
    /// running its worker.
    /// </summary>
    internal class SpellingWorkersPool
    {
        #region Sigleton

        private static SpellingWorkersPool instance;

        public SpellingWorkersPool()
        { }

        #endregion

        #region Fields

        private bool stopRequested;
        private bool isWorking;

        /// <summary>
        /// The key is the project file and the value is the hash of the text last checked.
        /// ResetFileTimestamp stores 0 here, so the next pass sees a mismatch unless the text
        /// itself hashes to 0.
        /// </summary>
        private System.Collections.Generic.IDictionary<TalreLio.CodeObjectModel.Reflection.IProjectFile, long> fileWorkers =
            new System.Collections.Generic.Dictionary<TalreLio.CodeObjectModel.Reflection.IProjectFile, long>();

        /// <summary>
        /// The head of the list is processed next. AddFile with addFirst puts a file ahead of
        /// everything already queued.
        /// </summary>
        private System.Collections.Generic.LinkedList<SpellingWorker> spellingWorkers =
            new LinkedList<SpellingWorker>();

        /// <summary>
        /// This buffer is static and shared by every pool instance. GetText fills it on each pass.
        /// Its initial capacity is 1048576 characters (1024 * 1024).
        /// </summary>
        private static System.Text.StringBuilder textBuffer =
            new System.Text.StringBuilder(1048576);
        
        #endregion

        #region Static methods

        private static object syncRoot = new object();

        /// <summary>
        /// The pool is created on first use. After Shutdown sets instance to null, the next call
        /// builds a fresh pool whose stopRequested is false again.
        /// </summary>
        public static SpellingWorkersPool GetInstance()
        {
            if (instance == null)
            {
                instance = new SpellingWorkersPool();
            }
            return instance;

        }

        /// <summary>
        /// Stops the pool and drops the instance. If syncRoot is already held, it only calls Stop,
        /// keeps the instance, and swallows any exception Stop throws.
        /// </summary>
        public void Shutdown()
        {
            if (instance != null)
            {
                if (System.Threading.Monitor.TryEnter(syncRoot))
                {
                    try
                    {
                        if (instance != null)
                        {
                            instance.Stop();
                        }
                        instance = null;
                    }
                    finally
                    {
                        System.Threading.Monitor.Exit(syncRoot);
                    }
                }
                else
                {
                    try
                    {
                        instance.Stop();
                    }
                    catch (System.Exception)
                    {
                    }
                }
            }
        }

        #endregion

        #region Properties

        public bool IsWorking()
        {
            return isWorking;
        }

        public bool IsStopRequested()
        {
            return stopRequested;
        }
        #endregion

        #region Public methods

        /// <summary>
        /// Forces the next pass to re-check this file by overwriting its stored hash with 0.
        /// Nothing happens if the file is not cached. Nothing happens if another thread holds
        /// fileWorkers, because TryEnter does not wait.
        /// </summary>
        public void ResetFileTimestamp(TalreLio.CodeObjectModel.Reflection.IProjectFile projectFile)
        {
            if (projectFile != null)
            {
                if (System.Threading.Monitor.TryEnter(fileWorkers))
                {
                    try
                    {
                        if (fileWorkers != null)
                        {
                            if (fileWorkers.ContainsKey(projectFile))
                            {
                                fileWorkers[projectFile] = 0;
                            }
                        }
                    }
                    finally
                    {
                        System.Threading.Monitor.Exit(fileWorkers);
                    }
                }
            }
        }

        private bool IsEnabled()
        {
            if (SpellCheckerService.CanSpellCheck())
            {
                return SpellCheckerService.IsSpellCheckingEnabled();
            }
            return false;
        }

        /// <summary>
        /// Queues every file of the named project. clearCache is passed on, so every AddFile call
        /// that gets past its checks clears the whole cache again.
        /// </summary>
        public void AddProjectFiles(string projectName, bool addFirst, bool clearCache)
        {
            if (!IsEnabled())
            {
                return;
            }
            TalreLio.CodeObjectModel.Reflection.IProjectService projectService = (TalreLio.CodeObjectModel.Reflection.IProjectService)
                TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IProjectService));

            if (projectService != null)
            {
                if (projectService.CurrentOpenSolution != null)
                {
                    TalreLio.CodeObjectModel.Reflection.IProject project = projectService.CurrentOpenSolution.GetProjectByProjectName(projectName);
                    if (project != null)
                    {
                        TalreLio.CodeObjectModel.Reflection.ProjectFileListDictionary projectFiles = project.ProjectFiles;
                        if (projectFiles != null)
                        {
                            for (int count = projectFiles.Count, index = 0; index < count; index++)
                            {
                                TalreLio.CodeObjectModel.Reflection.IProjectFile projectFile = projectFiles[index];
                                if (projectFile != null)
                                {
                                    AddFile(projectFile.FullName, addFirst, clearCache);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A removed file counts as new on its next pass and is always checked. If the lock is
        /// busy, the removal is logged and not retried.
        /// </summary>
        public void RemoveFileFromCache(TalreLio.CodeObjectModel.Reflection.IProjectFile projectFile)
        {
            if (System.Threading.Monitor.TryEnter(fileWorkers))
            {
                try
                {
                    if (fileWorkers.ContainsKey(projectFile))
                    {
                        bool removed = fileWorkers.Remove(projectFile);
                    }
                }
                finally
                {
                    System.Threading.Monitor.Exit(fileWorkers);
                }
            }
            else
            {
                TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogHandler("RemoveFileFromCache->_fileWorkers lock failed.");
            }
        }


        /// <summary>
        /// After clearing, every file is checked on its next pass whatever its text. If the lock is
        /// busy, the clear is logged and skipped.
        /// </summary>
        public void ClearCache()
        {
            if (System.Threading.Monitor.TryEnter(fileWorkers))
            {
                try
                {
                    fileWorkers.Clear();
                }
                finally
                {
                    System.Threading.Monitor.Exit(fileWorkers);
                }
            }
            else
            {
                TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogHandler("ClearCache->_fileWorkers lock failed.");
            }
        }


        /// <summary>
        /// The cache is cleared first so every open document is re-checked even if unchanged.
        /// Documents go to the end of the queue. Failures while reading the documents from DTE are
        /// swallowed.
        /// </summary>
        public void AddOpenDocuments()
        {
            ClearCache();

            try
            {
                TalreLio.CodeObjectModel.Reflection.IAmbienceAddInService addInService = (TalreLio.CodeObjectModel.Reflection.IAmbienceAddInService)
                    TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IAmbienceAddInService));

                if (addInService != null)
                {
                    EnvDTE._DTE dte = addInService.ApplicationObject;

                    if (dte != null)
                    {
                        foreach (EnvDTE.Document document in TalreLio.Core.Wrappers.DTEWrapper.GetDocuments(dte))
                        {
                            AddFile(document.FullName, false);
                        }
                    }
                }
            }
            catch (System.Exception)
            {
            }
        }


        /// <summary>
        /// Region workers are always appended. IsFileQueued ignores them, so several region workers
        /// for one file can sit in the queue together.
        /// </summary>
        public void AddFileRegions(string fileName, TalreLio.CodeObjectModel.Reflection.RegionCollection regions)
        {
            if (!IsEnabled())
            {
                return;
            }
            if (regions != null)
            {
                if (stopRequested)
                {
                    return;
                }
                if (System.Threading.Monitor.TryEnter(spellingWorkers))
                {
                    try
                    {
                        System.Collections.Generic.LinkedListNode<SpellingWorker> node = spellingWorkers.AddLast(new SpellingWorker(fileName, regions));
                    }
                    finally
                    {
                        System.Threading.Monitor.Exit(spellingWorkers);
                    }
                }
                else
                {
                    TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogHandler("AddFileRegions->_spellingWorkers lock failed.");
                }
            }
        }

        public void AddFile(string fileName, bool addFirst)
        {
            AddFile(fileName, addFirst, false);
        }

        /// <summary>
        /// The early returns come in this order: disabled, stop requested, document can't be
        /// opened, and whole-file worker already queued under the same name. The cache is cleared
        /// only after all of these pass.
        /// </summary>
        public void AddFile(string fileName, bool addFirst, bool clearCache)
        {
            if (!IsEnabled())
            {
                return;
            }
            if (stopRequested)
            {
                return;
            }
            if (!DocumentLocator.TryOpenDocument(fileName))
            {
                return;
            }
            TalreLio.CodeObjectModel.Reflection.IHandledExceptionService logService = (TalreLio.CodeObjectModel.Reflection.IHandledExceptionService)
                TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IHandledExceptionService));

            if (IsFileQueued(fileName))
            {
                return;
            }
            if (logService != null)
            {
                logService.LogHandler(System.String.Format("SpellingWorkersPool: AddFile '{0}'", fileName));
            }
            if (clearCache)
            {
                ClearCache();
            }
            // If another thread holds the queue, the file is logged and dropped, not queued.
            if (System.Threading.Monitor.TryEnter(spellingWorkers))
            {
                try
                {
                    if (addFirst)
                    {
                        System.Collections.Generic.LinkedListNode<SpellingWorker> firstNode = spellingWorkers.AddFirst(new SpellingWorker(fileName));
                        return;
                    }
                    System.Collections.Generic.LinkedListNode<SpellingWorker> lastNode =
                                                            spellingWorkers.AddLast(new SpellingWorker(fileName));
                }
                finally
                {
                    System.Threading.Monitor.Exit(spellingWorkers);
                }
            }
            else
            {
                TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogHandler("AddFile->_spellingWorkers lock failed.");
            }
        }

        /// <summary>
        /// Runs on the calling thread until the queue is empty or Stop is called. isWorking turns
        /// away re-entrant calls, and the finally block resets it even after an exception.
        /// </summary>
        public void StartWorker()
        {
            if (isWorking)
            {
                return;
            }
            if (!IsEnabled())
            {
                return;
            }
            TalreLio.CodeObjectModel.Reflection.IHandledExceptionService logService = (TalreLio.CodeObjectModel.Reflection.IHandledExceptionService)
                TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IHandledExceptionService));

            try
            {
                isWorking = true;

                while (spellingWorkers.Count > 0)
                {
                    if (stopRequested)
                    {
                        return;
                    }
                    // A null worker is removed and ends the whole pass. A worker with no current
                    // file only skips to the next item.
                    SpellingWorker worker = spellingWorkers.First.Value;
                    if (worker == null)
                    {
                        RemoveFirstWorker();
                        return;
                    }
                    string fileName = worker.FileName;
                    TalreLio.CodeObjectModel.Reflection.IProjectFile projectFile = worker.CurrentFile;
                    if (projectFile == null)
                    {
                        RemoveFirstWorker();
                        continue;
                    }
                    long textHash = -1;
                    projectFile.GetText(textBuffer);
                    if (textBuffer != null)
                    {
                        textHash = GetTextHash(textBuffer);
                    }
                    else
                    {
                        RemoveFirstWorker();
                        continue;
                    }
                    bool changed = false;
                    // When the cache lock is busy, the worker stays at the head of the queue and
                    // the loop tries it again.
                    if (System.Threading.Monitor.TryEnter(fileWorkers))
                    {
                        try
                        {
                            if (fileWorkers.ContainsKey(projectFile))
                            {
                                if (textHash != fileWorkers[projectFile])
                                {
                                    fileWorkers[projectFile] = textHash;
                                    changed = true;
                                }
                            }
                            else
                            {
                                fileWorkers.Add(projectFile, textHash);
                                changed = true;
                            }
                        }
                        finally
                        {
                            System.Threading.Monitor.Exit(fileWorkers);
                        }
                    }
                    else
                    {
                        TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogHandler("Start->_fileWorkers lock failed.");
                        continue;
                    }

                    // The worker is dequeued before it runs, including when its text is unchanged.
                    // Only changed or new text reaches RunSafely.
                    if (!worker.IsRunning())
                    {
                        RemoveFirstWorker();
                        if (changed)
                        {
                            worker.RunSafely();
                            if (logService != null)
                            {
                                // The figure is in MiB, so 52428800 bytes is logged as 50.
                                logService.LogHandler("SpellingWorkersPool: finish, total memory = " + (System.GC.GetTotalMemory(false) / (1024 * 1024)));
                            }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                if (logService != null)
                {
                    logService.LogExceptionHandler(ex);
                }
            }
            finally
            {
                isWorking = false;
            }
        }

        /// <summary>
        /// The flag is set before the queue is cleared so concurrent AddFile and AddFileRegions
        /// calls stop queueing. Nothing in this class resets it, so the instance stays stopped
        /// until Shutdown drops it.
        /// </summary>
        public void Stop()
        {
            stopRequested = true;
            if (System.Threading.Monitor.TryEnter(spellingWorkers))
            {
                try
                {
                    spellingWorkers.Clear();
                }
                finally
                {
                    System.Threading.Monitor.Exit(spellingWorkers);
                }
            }
            else
            {
                TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogHandler("Stop->_spellingWorkers lock failed.");
            }
        }
        #endregion

        #region Private methods

        /// <summary>
        /// This is the string hash of the whole text widened to long. Stored values are only
        /// compared within the same process.
        /// </summary>
        private static long GetTextHash(System.Text.StringBuilder text)
        {
            return text.ToString().GetHashCode();
        }

        /// <summary>
        /// Does nothing when the queue lock is busy. On an empty list RemoveFirst throws
        /// InvalidOperationException, which StartWorker catches and logs.
        /// </summary>
        private void RemoveFirstWorker()
        {
            if (System.Threading.Monitor.TryEnter(spellingWorkers))
            {
                try
                {
                    spellingWorkers.RemoveFirst();
                }
                finally
                {
                    System.Threading.Monitor.Exit(spellingWorkers);
                }
            }
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Only whole-file workers (no regions) count as queued. Names are compared
        /// case-insensitively under the current culture. Returns false when the lock is busy.
        /// </summary>
        private bool IsFileQueued(string fileName)
        {
            if (spellingWorkers != null)
            {
                if (System.Threading.Monitor.TryEnter(spellingWorkers))
                {
                    try
                    {
                        foreach (SpellingWorker worker in spellingWorkers)
                        {
                            if (System.String.Compare(worker.FileName, fileName,
                                System.StringComparison.CurrentCultureIgnoreCase) == 0)
                            {
                                if (worker.Regions == null)
                                {
                                    return true;
                                }
                            }
                        }
                    }
                    finally
                    {
                        System.Threading.Monitor.Exit(spellingWorkers);

                    }
                }
            }
            return false;
        }
        #endregion
    }
}
