/*
 * A process-wide pool that queues source files for instant review and runs the rule analyzer on
 * each file whose text has changed. Callers add work through QueueFile, QueueProject,
 * QueueOpenDocuments or QueueRegion. ProcessQueue then drains the linked list from its head,
 * reading each file into a shared static buffer and hashing its text. That hash is compared with
 * the one stored for the project file in _fileWorkers, so a file is analyzed only when it is new
 * to the map or its hash differs; TrackFile, RefreshFile and full updates reset or drop stored
 * hashes to force reanalysis. The rule service and analyzer are created lazily on first analysis
 * and unloaded by ReleaseInstance, while Stop makes QueueFile, QueueRegion and the processing loop
 * stop early.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;
using TalreLio.CodeItRight.RulesEngine.Services;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeObjectModel.Reflection;
using EnvDTE;

namespace Singletons
{
    /// <summary>
    /// Usually reached through GetInstance, though the public constructor also allows separate
    /// objects; the static fields _instance and _fileContent are shared by all of them.
    /// </summary>
    internal sealed class InstantReviewWorkersPool
    {
        /// <summary>
        /// Object handed out by GetInstance; ReleaseInstance sets it back to null so the next
        /// GetInstance builds a fresh pool.
        /// </summary>
        private static InstantReviewWorkersPool _instance;
        /// <summary>
        /// Set by Stop and never cleared in this class; once true, QueueFile and QueueRegion ignore
        /// new work and ProcessQueue leaves its loop.
        /// </summary>
        private bool _isUnloaded;
        /// <summary>
        /// Guards ProcessQueue against reentry: a call made while this is true returns at once, and
        /// the finally block resets it.
        /// </summary>
        private bool _isProcessingQueue;
        /// <summary>
        /// Created together with _analyzer in GetAnalyzer and unloaded with it in ReleaseInstance.
        /// </summary>
        private RuleService _ruleService;
        private SolutionAnalyzer _analyzer;
        /// <summary>
        /// Static text buffer preallocated to 0x100000 (1,048,576) characters; both ProcessQueue
        /// and IsFileCurrent fill it, and each does so only while holding a lock on the buffer
        /// itself.
        /// </summary>
        private static System.Text.StringBuilder _fileContent = new System.Text.StringBuilder(0x100000);
        /// <summary>
        /// Hash of each project file's text when it was last seen by ProcessQueue. A missing entry
        /// always counts as changed; an entry reset to 0 counts as changed unless the text hash is
        /// itself 0.
        /// </summary>
        private IDictionary<IProjectFile, long> _fileWorkers = new Dictionary<IProjectFile, long>();
        /// <summary>
        /// Work queue; QueueFile can add at either end, while ProcessQueue always takes the head.
        /// </summary>
        private LinkedList<FileReviewer> _instantReviewWorkers = new LinkedList<FileReviewer>();

        public InstantReviewWorkersPool()
        {
        }

        /// <summary>
        /// Возвращает менеджер состояний
        /// </summary>
        /// <returns>Менеджер состояний</returns>
        public static InstantReviewWorkersPool GetInstance()
        {
            // Created on the first call; later calls return the same object until ReleaseInstance
            // clears it.
            if (_instance == null)
            {
                _instance = new InstantReviewWorkersPool();
            }

            return _instance;
        }

        /// <summary>
        /// Выгружает менеджер инстант ревью
        /// </summary>
        public void ReleaseInstance()
        {
            // Stops the current instance, then unloads and drops the rule service and analyzer
            // held by the object this is called on, locking each one while it is unloaded.
            if (_instance != null)
            {
                lock (_instance)
                {
                    if (_instance != null)
                    {
                        // Stop sets the unloaded flag and empties the queue before the services go
                        // away, so ProcessQueue breaks out at its next loop check.
                        _instance.Stop();
                    }

                    if (_ruleService != null)
                    {
                        lock (_ruleService)
                        {
                            ((AbstractService)_ruleService).UnloadService();

                            _ruleService = null;
                        }
                    }

                    if (_analyzer != null)
                    {
                        lock (_analyzer)
                        {
                            _analyzer.UnloadService();

                            // With _analyzer null, the next GetAnalyzer call creates and
                            // initializes a new rule service and analyzer.
                            _analyzer = null;
                        }
                    }

                    // Clearing the static reference makes the next GetInstance create a new pool,
                    // whose _isUnloaded starts false.
                    _instance = null;
                }
            }
        }

        /// <inheritdoc cref="_isProcessingQueue"/>
        public bool IsProcessing()
        {
            return _isProcessingQueue;
        }

        /// <inheritdoc cref="_isUnloaded"/>
        public bool IsShutdown()
        {
            return _isUnloaded;
        }

        /// <summary>
        /// Возвращает пул файлов
        /// </summary>
        /// <returns>Пул файлов</returns>
        private SolutionAnalyzer GetAnalyzer()
        {
            // The rule service is initialized before it is handed to the analyzer; both are built
            // only while _analyzer is null, so the first analysis bears the setup cost.
            if (_analyzer == null)
            {
                _ruleService = new RuleService();
                ((AbstractService)_ruleService).InitializeService();
                _analyzer = new SolutionAnalyzer(_ruleService);
            }

            return _analyzer;
        }

        /// <summary>
        /// Вызывается при закрытии файла
        /// </summary>
        /// <param name="fileToRemove">Файл</param>
        public void TrackFile(IProjectFile fileToRemove)
        {
            // Resets the stored hash to 0 only for files already in the map, so their next text
            // counts as changed; null and unknown files are ignored.
            if (fileToRemove != null)
            {
                lock (_fileWorkers)
                {
                    if (_fileWorkers != null)
                    {
                        if (_fileWorkers.ContainsKey(fileToRemove))
                        {
                            _fileWorkers[fileToRemove] = 0;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Обновляет цветовую разметку для файлов, для заданного проекта, а также для нерабочих файлов
        /// </summary>
        /// <param name="projectName">Имя проекта</param>
        /// <param name="isAtFirst">В начало очереди</param>
        /// <param name="isFullUpdate">Обновлять даже нерабочие файлы</param>
        public void QueueProject(string projectName, bool isAtFirst, bool isFullUpdate)
        {
            // Looks up the project by name in the open solution and queues each non-null file with
            // the given flags; a missing service, solution, project or file list makes it do
            // nothing. With isFullUpdate true, each file that is actually queued clears the whole
            // hash map, so files of other projects are also reanalyzed when next processed.
            IProjectService projectService = (IProjectService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(IProjectService));

            if (projectService != null)
            {
                if (projectService.CurrentOpenSolution != null)
                {
                    IProject project = projectService.CurrentOpenSolution.GetProjectByProjectName(projectName);

                    if (project != null)
                    {
                        ProjectFileListDictionary projectFiles = project.ProjectFiles;

                        if (projectFiles != null)
                        {
                            int count = projectFiles.Count;

                            for (int k = 0; k < count; k++)
                            {
                                IProjectFile projectFile = projectFiles[k];

                                if (projectFile != null)
                                {
                                    QueueFile(projectFile.FullName, isAtFirst, isFullUpdate);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Вызывается при закрытии файла, также убирает обновления для файла в целом
        /// </summary>
        /// <param name="fileToRemove">Файл</param>
        public void RefreshFile(IProjectFile fileToRemove)
        {
            // Removing the entry, unlike TrackFile's reset to 0, makes the next processed text
            // count as changed whatever its hash.
            lock (_fileWorkers)
            {
                if (_fileWorkers.ContainsKey(fileToRemove) == true)
                {
                    _fileWorkers.Remove(fileToRemove);
                }
            }
        }

        /// <summary>
        /// Обновляет все открытые файлы
        /// </summary>
        public void QueueOpenDocuments()
        {
            // Clearing all stored hashes first makes every open document count as changed when
            // processed, even if it was analyzed before.
            lock (_fileWorkers)
            {
                _fileWorkers.Clear();
            }

            // Any exception from the service lookup or document enumeration is swallowed;
            // documents queued before it stay queued.
            try
            {
                IAmbienceAddInService ambienceService = (IAmbienceAddInService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(IAmbienceAddInService));

                if (ambienceService != null)
                {
                    EnvDTE._DTE dte = ambienceService.ApplicationObject;

                    if (dte != null)
                    {
                        // Each open document goes to the tail; QueueFile skips those the resolver
                        // rejects and those already pending.
                        foreach (EnvDTE.Document document in dte.Documents)
                        {
                            QueueFile(document.FullName, false);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Обновляет существующую разметку, исключает ложное срабатывание подсветки в сплитере при отсутствии статических регионов
        /// </summary>
        /// <param name="file">Файл</param>
        /// <param name="regions">Набор регионов</param>
        public void QueueRegion(string file, RegionCollection regions)
        {
            // A null region set is ignored. Region entries are always appended at the tail and
            // skip both the reviewability and duplicate checks. Because IsQueued counts only
            // entries without regions, they also never block a later QueueFile for the same file.
            if (regions != null)
            {
                if (_isUnloaded)
                {
                    return;
                }

                lock (_instantReviewWorkers)
                {
                    _instantReviewWorkers.AddLast(new FileReviewer(file, regions));
                }
            }
        }

        /// <summary>
        /// Вызывается при открытии файла или активных изменений для него aka GotFocus
        /// </summary>
        /// <param name="fileToAdd">Файл</param>
        /// <param name="isAtFirst">В начало очереди</param>
        public void QueueFile(string fileToAdd, bool isAtFirst)
        {
            // Passes isFullUpdate as false, so stored hashes are kept.
            QueueFile(fileToAdd, isAtFirst, false);
        }

        /// <summary>
        /// Вызывается при открытии файла или активных изменений для него aka GotFocus
        /// </summary>
        /// <param name="fileToAdd">Файл</param>
        /// <param name="isAtFirst">В начало очереди</param>
        /// <param name="isFullUpdate">Обновлять даже нерабочие файлы</param>
        public void QueueFile(string fileToAdd, bool isAtFirst, bool isFullUpdate)
        {
            // Work after Stop and files the resolver rejects are dropped before the queue lock is
            // taken.
            if (_isUnloaded)
            {
                return;
            }

            if (!DocumentWindowResolver.IsReviewable(fileToAdd))
            {
                return;
            }

            lock (_instantReviewWorkers)
            {
                IHandledExceptionService exceptionService = (IHandledExceptionService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(IHandledExceptionService));

                // IsQueued locks the same list again, which does not block because Monitor locks
                // are reentrant on one thread. A file with a pending entry without regions is not
                // queued twice, even when isAtFirst asks for the front.
                if (IsQueued(fileToAdd))
                {
                    return;
                }

                if (exceptionService != null)
                {
                    exceptionService.LogHandler(string.Format("InstantReviewWorkersPool: AddFile '{0}'", fileToAdd));
                }

                // A full update drops every stored hash, not just this file's, so all files count
                // as changed on their next pass.
                if (isFullUpdate == true)
                {
                    lock (_fileWorkers)
                    {
                        _fileWorkers.Clear();
                    }
                }

                // isAtFirst puts the file at the head, so ProcessQueue handles it next.
                if (isAtFirst)
                {
                    _instantReviewWorkers.AddFirst(new FileReviewer(fileToAdd));
                }
                else
                {
                    _instantReviewWorkers.AddLast(new FileReviewer(fileToAdd));
                }
            }
        }

        /// <summary>
        /// Запускает обработку файлов в очереди
        /// </summary>
        public void ProcessQueue()
        {
            // A pass already running makes this return at once; the flag is set inside try and
            // cleared in finally, so an exception cannot leave it set.
            if (_isProcessingQueue)
            {
                return;
            }

            IHandledExceptionService exceptionService = (IHandledExceptionService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(IHandledExceptionService));

            try
            {
                _isProcessingQueue = true;

                // Runs until the queue is empty, Stop is called or a null head entry appears; each
                // iteration looks only at the head entry.
                while (_instantReviewWorkers.Count > 0)
                {
                    if (_isUnloaded)
                    {
                        break;
                    }

                    FileReviewer reviewer;

                    reviewer = _instantReviewWorkers.First.Value;

                    if (reviewer == null)
                    {
                        break;
                    }

                    string fileName = reviewer.FileName();
                    IProjectFile projectFile = reviewer.CurrentFile();

                    // A reviewer whose file does not resolve to a project file is dropped and the
                    // loop moves on.
                    if (projectFile == null)
                    {
                        RemoveWorker(reviewer);
                        continue;
                    }

                    long checksum = -1;
                    // GetText clears the shared buffer before filling it; the lock keeps
                    // IsFileCurrent from using the buffer at the same time.
                    lock (_fileContent)
                    {
                        projectFile.GetText(_fileContent);
                        checksum = ComputeChecksum(_fileContent);
                    }

                    if (_fileContent != null)
                    {
                        bool isChanged = false;

                        // TryEnter does not wait; if the map is held elsewhere the failure is
                        // logged and the same head entry is tried again on the next iteration.
                        if (Monitor.TryEnter(_fileWorkers))
                        {
                            try
                            {
                                // Обновляем только при реальном изменении (по хотсумме)
                                if (_fileWorkers.ContainsKey(projectFile))
                                {
                                    // For example, a stored 0 set by TrackFile and a new hash of
                                    // 12345 differ, so 12345 is stored and the file is analyzed.
                                    if (checksum != _fileWorkers[projectFile])
                                    {
                                        _fileWorkers[projectFile] = checksum;
                                        isChanged = true;
                                    }
                                }
                                else
                                {
                                    // The first time a file is seen, its hash is recorded and it
                                    // always counts as changed.
                                    _fileWorkers.Add(projectFile, checksum);
                                    isChanged = true;
                                }
                            }
                            finally
                            {
                                Monitor.Exit(_fileWorkers);
                            }
                        }
                        else
                        {
                            UnhandledExceptionManager.LogHandler("Start->_fileWorkers lock failed.");
                            continue;
                        }

                        // A reviewer that is still analyzing stays at the head and is met again
                        // next iteration. Otherwise it is removed before analysis, and an
                        // unchanged file is simply dropped without being analyzed.
                        if (!reviewer.IsAnalyzing())
                        {
                            RemoveWorker(reviewer);

                            if (isChanged)
                            {
                                reviewer.Analyze(GetAnalyzer());

                                if (exceptionService != null)
                                {
                                    // GetTotalMemory returns bytes and 1048576 is 1024 × 1024, so
                                    // 52,428,800 bytes is logged as 50.
                                    exceptionService.LogHandler("InstantReviewWorkersPool: finish, total memory = " + (GC.GetTotalMemory(false) / 1048576));
                                }
                            }
                        }
                    }
                }

                if (_isUnloaded)
                {
                    return;
                }
            }
            catch (Exception exception)
            {
                // An exception ends the whole pass; entries not yet removed stay queued for the
                // next ProcessQueue call.
                if (exceptionService != null)
                {
                    exceptionService.LogExceptionHandler(exception);
                }
            }
            finally
            {
                // Idle status is reported on every exit path, including early return and
                // exceptions.
                MarkerStore.Instance().OnTypeChanged(StatusKind.Idle);

                _isProcessingQueue = false;
            }
        }

        /// <summary>
        /// Выгружает менеджер инстант ревью
        /// </summary>
        public void Stop()
        {
            // The flag is set before the queue is emptied; stored hashes and services are left for
            // ReleaseInstance to handle.
            _isUnloaded = true;

            lock (_instantReviewWorkers)
            {
                _instantReviewWorkers.Clear();
            }
        }

        /// <summary>
        /// Загружен ли файл сейчас (по имени)
        /// </summary>
        /// <param name="fileNameToCheck">Имя файла</param>
        /// <returns>Загружен ли файл сейчас</returns>
        public bool IsFileCurrent(string fileNameToCheck)
        {
            // Only the first project file matching the name is checked. The result is true when
            // that entry is null, has no stored hash or its hash matches, and false when no file
            // matches or the hash differs.
            IProjectService projectService = (IProjectService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(IProjectService));
            ProjectFileCollection projectFiles = projectService.GetProjectFilesByFileName(fileNameToCheck);

            if (projectFiles != null)
            {
                if (projectFiles.Count > 0)
                {
                    IProjectFile projectFile = projectFiles[0];

                    if (projectFile == null)
                    {
                        return true;
                    }

                    long checksum = -1;

                    lock (_fileContent)
                    {
                        // The buffer is emptied before reading, so stale text cannot enter the
                        // hash, and after hashing, so the large text is not left in the shared
                        // buffer.
                        _fileContent.Length = 0;
                        projectFile.GetText(_fileContent);
                        checksum = ComputeChecksum(_fileContent);
                        _fileContent.Length = 0;
                    }

                    lock (_fileWorkers)
                    {
                        if (_fileWorkers.ContainsKey(projectFile))
                        {
                            if (checksum != _fileWorkers[projectFile])
                            {
                                return false;
                            }
                        }
                    }

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Получает регионы активных изменений
        /// </summary>
        /// <param name="rule">Правило</param>
        public RegionCollection GetNamingRegions(IRule rule)
        {
            // Returns null when the InstantReview property is false; if the property service is
            // missing, the check is skipped.
            IPropertyService propertyService = (IPropertyService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(IPropertyService));

            if (propertyService != null)
            {
                if (!propertyService.GetProperty("InstantReview", true))
                {
                    return null;
                }
            }

            IProjectFileInfo fileInfo = null;
            IRegionInfo regionInfo = null;

            // Only rules in the Naming category whose element is a type or member can yield a
            // region, and only when both the file and the region resolve.
            if (IsCategory(rule.Category, "Naming"))
            {
                if (rule.Element is ITypeInfo || rule.Element is IMemberInfo)
                {
                    rule.ResolveElementLocation(ref fileInfo, ref regionInfo, false);

                    if (fileInfo != null && regionInfo != null)
                    {
                        // One-region collection built from the resolved start and end line, column
                        // and offset.
                        RegionCollection regions = new RegionCollection(1);
                        IParserService parserService = (IParserService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(IParserService));

                        regions.Add(parserService.CreateRegion(regionInfo.StartLine, regionInfo.StartColumn, regionInfo.StartOffset, regionInfo.EndLine, regionInfo.EndColumn, regionInfo.EndOffset));

                        return regions;
                    }
                }
            }

            return null;
        }

        private void RemoveWorker(FileReviewer reviewer)
        {
            // TryEnter does not wait; when the queue is locked elsewhere the failure is logged and
            // the entry stays, so ProcessQueue meets the same head again.
            if (Monitor.TryEnter(_instantReviewWorkers))
            {
                try
                {
                    _instantReviewWorkers.Remove(reviewer);
                }
                finally
                {
                    Monitor.Exit(_instantReviewWorkers);
                }
            }
            else
            {
                UnhandledExceptionManager.LogHandler("Remove->_instantReviewWorkers lock failed.");
            }
        }

        /// <summary>
        /// Вычисляет хотсумму для файла
        /// </summary>
        /// <param name="fileContent">Содержимое</param>
        /// <returns>Хотсумма</returns>
        private static long ComputeChecksum(System.Text.StringBuilder fileContent)
        {
            // The hash is string.GetHashCode of the full text, an int widened to long, so equal
            // texts give equal values and every value lies in int range.
            return fileContent.ToString().GetHashCode();
        }

        /// <summary>
        /// Файл для обновления существует в очереди
        /// </summary>
        /// <param name="fileToCheck">Файл для проверки</param>
        /// <returns>Файл для обновления существует в очереди</returns>
        private bool IsQueued(string fileToCheck)
        {
            // Names are compared ignoring case under the current culture, and only entries without
            // regions count as queued.
            if (_instantReviewWorkers != null)
            {
                lock (_instantReviewWorkers)
                {
                    foreach (FileReviewer reviewer in _instantReviewWorkers)
                    {
                        if (string.Compare(reviewer.FileName(), fileToCheck, System.StringComparison.CurrentCultureIgnoreCase) == 0)
                        {
                            // Проверка на этом этапе нужна если файл еще не был полностью обработан
                            if (reviewer.Regions() == null)
                            {
                                return true;
                            }
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Определяет является ли данное правило правилом для поиска неймингов
        /// </summary>
        /// <param name="ruleCategory">Категория правила для проверки</param>
        /// <param name="categoryName">Категория</param>
        /// <returns>Является ли данное правило правилом для поиска неймингов</returns>
        private static bool IsCategory(string ruleCategory, string categoryName)
        {
            // A single category is compared whole, ignoring case; a semicolon list is searched for
            // categoryName as a case-sensitive substring. For example "naming" matches "Naming",
            // "Design;Naming" matches through IndexOf, and a null category gives false.
            if (ruleCategory != null)
            {
                if (ruleCategory.IndexOf(';') < 0)
                {
                    return string.Equals(ruleCategory, categoryName, StringComparison.OrdinalIgnoreCase);
                }
                else
                {
                    return ruleCategory.IndexOf(categoryName) >= 0;
                }
            }

            return false;
        }
    }
}
