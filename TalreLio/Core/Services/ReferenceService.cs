/*
 * Builds, reads and tracks on-disk metadata caches for the assembly references of projects, and
 * hands the class stubs they hold to the parser service. Each reference maps to a pair of files,
 * name_version.data and name_version.cache, under the directory that InitializeService sets up.
 * LoadReference first tries to read that pair. If that fails, it has a RemoteLoader write the pair
 * from the assembly, either in a separate loading domain or in-process, and then reads it again.
 * Loaded stub lists are kept in _loadedAssemblies, keyed by cache file path, which
 * GetSystemClassAssembly searches and which unloading, solution close and service unload shrink or
 * empty. The two solution-level loads set _isBusy and _loadFromAnotherDomain while they run and
 * unload the loading domain when they finish.
 */
using System;
using System.Collections.Generic;
using System.IO;

using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Threading;
using TalreLio.Core.Utils;
using TalreLio.Core;

namespace TalreLio.Core.Services
{
    /// <summary>
    /// The Reference Service class.
    /// </summary>
    [Serializable]
    public sealed class ReferenceService : AbstractService, IReferenceService
    {
        /// <summary>
        /// The constant that used to create the data file name.
        /// Example: mscorlib_2.3.3.data
        /// </summary>
        private const string DataFileNamePattern = "{0}_{1}.data";

        /// <summary>
        /// The constant that used to create the cache file name.
        /// Example: mscorlib_2.3.3.cache
        /// </summary>
        private const string CacheFileNamePattern = "{0}_{1}.cache";

        /// <summary>
        /// If true than load references from another domain.
        /// </summary>
        private bool _loadFromAnotherDomain;

        /// <summary>
        /// The constant that stores the name of the reference cache directory.
        /// </summary>
        private const string CacheDirName = "Cache";

        /// <summary>
        /// Loaded assemblies.
        /// </summary>
        private AssemblyListDictionary _loadedAssemblies = new AssemblyListDictionary();

        /// <summary>
        /// The cached date when mscorlib was revised.
        /// </summary>
        private static readonly DateTime RevisedDate = new DateTime(2007, 03, 28);

        /// <summary>
        /// The remote reference loader.
        /// </summary>
        private RemoteLoader _remoteReferenceLoader;

        /// <summary>
        /// Remote reference loader - lazy instantiation.
        /// </summary>
        private RemoteLoader RemoteReferenceLoaderProcessor
        {
            get
            {
                // Created on first use and kept until a solution-level load unloads it and sets
                // the field back to null, so each later bulk load starts with a new loading
                // domain.
                if (_remoteReferenceLoader == null)
                {
                    // The first argument names the loading domain; the other two name the assembly
                    // and type of the loader, the same RemoteLoader type in the References
                    // namespace that LoadReferenceFromAssembly creates directly on its in-process
                    // path.
                    _remoteReferenceLoader = new RemoteLoader(Constants.ApplicationName + " Reference Loading Domain",
                        "TalreLio.CodeItRight.References", "TalreLio.References.RemoteLoader");
                }
                return _remoteReferenceLoader;
            }
        }

        /// <summary>
        /// Event occurs when reference was loaded.
        /// </summary>
        public event EventHandler ReferenceLoaded;

        /// <summary>
        /// If true than new references was added.
        /// </summary>
        public bool NewReferencesWereAdded { get; set; }

        /// <summary>
        /// If true then is busy.
        /// </summary>
        private bool _isBusy;

        /// <summary>
        /// If true than place the messages to the output window.
        /// </summary>
        private bool _addToOutput;

        /// <summary>
        /// Is busy flag.
        /// </summary>
        public bool IsBusy
        {
            // Set only by LoadSolutionReferences and LoadMscorlibReferences while they run; each
            // returns at once when it is already set, and LoadReference does not re-add already
            // loaded classes while it is set.
            get { return _isBusy; }
        }

        /// <summary>
        /// The current directory where the reference cache files are stored.
        /// </summary>
        private string _referenceCacheDirectory;

        /// <summary>
        /// Returns the default reference cache directory.
        /// </summary>
        public static string ReferenceCacheDirectory
        {
            // Starts from the LocalApplicationData folder alone, while CreateContextService starts
            // from the CacheDirectory property, so this path equals the directory actually used
            // only when that property resolves to the same folder; both then append
            // Constants.CompanyShortName and "Cache".
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                Path.Combine(Constants.CompanyShortName, ReferenceService.CacheDirName)); }
        }

        /// <summary>
        /// Returns the path of the referenced assembly that contains the given system type.
        /// </summary>
        /// <param name="systemType">The current type.</param>
        /// <returns>The assembly path.</returns>
        public string GetSystemClassAssembly(IType systemType)
        {
            // The dictionary is null after UnloadService; then nothing is searched and the result
            // is null.
            if (_loadedAssemblies != null)
            {
                // Linear search over every stub of every loaded reference, comparing fully
                // qualified names with ordinal string equality; the first match wins, so when two
                // references define the same type name, dictionary enumeration order decides which
                // assembly is returned.
                foreach (KeyValuePair<string, ClassListDictionary> pair in _loadedAssemblies)
                {
                    ClassListDictionary cld = pair.Value;
                    // A null value marks a reference whose cache files could not be produced; it
                    // holds no classes to match.
                    if (cld != null)
                    {
                        for (int i = 0, count = cld.Count; i < count; i++)
                        {
                            if (((IClassContent)cld[i]).FullyQualifiedName == ((IClassContent)systemType).FullyQualifiedName)
                            {
                                // The key is a cache file path, which GetAssemblyFileName maps
                                // back to the referenced assembly's path; that can still be null
                                // when no project of the open solution has a matching reference.
                                return GetAssemblyFileName(pair.Key);
                            }
                        }
                    }
                }
            }
            return null;
        }


        /// <summary>
        /// Returns the path of the referenced assembly that belongs to the given cache file.
        /// </summary>
        /// <param name="name">The cache file name.</param>
        /// <returns>The file name.</returns>
        private string GetAssemblyFileName(string name)
        {
            IProjectService projectService = (IProjectService) ServiceManager.Services.GetService(typeof(IProjectService));
            // Without an open solution there is nothing to map the key back to, and the result is
            // null.
            if (projectService.CurrentOpenSolution != null)
            {
                ProjectListDictionary plc = projectService.CurrentOpenSolution.Projects;
                // The key cannot be split back into a name and version, so the cache file path is
                // rebuilt from every reference of every project in the same way LoadReference
                // builds it, and compared with the key.
                for (int i = 0, count = plc.Count; i < count; i++)
                {
                    IProject p = plc[i];
                    if (p != null)
                    {
                        ProjectReferencesArray plc2 = p.ReferencedAssemblies;
                        if (plc2 != null)
                        {
                            for (int j = 0, count2 = plc2.Count; j < count2; j++)
                            {
                                IProjectReference pr = plc2[j];
                                if (pr != null)
                                {
                                    // Compared ignoring case under the current culture;
                                    // Path.Combine throws when _referenceCacheDirectory is null,
                                    // so this relies on CreateContextService having set the
                                    // directory.
                                    if (String.Compare(String.Format(CacheFileNamePattern, Path.Combine(_referenceCacheDirectory, pr.Name), pr.Version), name, StringComparison.CurrentCultureIgnoreCase) == 0)
                                    {
                                        // Projects that share a reference build the same key, so
                                        // the first match decides only which project's
                                        // ReferencePath is returned.
                                        return pr.ReferencePath;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Removes all of the loaded data and the references.
        /// </summary>
        public void Clear()
        {

        }


        /// <summary>
        /// Load all references a solution can have.
        /// </summary>
        /// <param name="solution">The solution.</param>
        /// <param name="pm">Progress monitor.</param>
        /// <param name="status">If is canceled then is true</param>
        public void LoadSolutionReferences(ISolution solution, IDoubleProgressMonitor pm, StatusTickEventArgs status)
        {
            // Re-entry guard: a bulk load requested while one is already running, including one
            // started by LoadMscorlibReferences, returns without doing anything.
            if (this._isBusy) return;
            UnhandledExceptionManager.LogHandler("LoadSolutionReferences: start...");
            if (solution != null)
            {
                // The outer try resets NewReferencesWereAdded and the busy flag however loading
                // ends, including through the StopRequestException that LoadProjectReferences
                // throws.
                _isBusy = true;
                try
                {
                    // Init domain loader.
                    this._loadFromAnotherDomain = true;
                    // While the flag is set, LoadReferenceFromAssembly builds caches through the
                    // loading domain of RemoteReferenceLoaderProcessor instead of an in-process
                    // loader.
                    try
                    {
                        ProjectListDictionary plc = solution.Projects;
                        // Projects load in solution order; when the status reports Stopping, a
                        // project returns early but the loop moves on, and the next project checks
                        // the status again before its first reference.
                        for (int i = 0, count = plc.Count; i < count; i++)
                        {
                            IProject p = plc[i];
                            if (p != null)
                                LoadProjectReferences(p, pm, status);
                        }
                    }
                    finally
                    {
                        // Unload the domain.
                        if (this._loadFromAnotherDomain && this._remoteReferenceLoader != null)
                        {
                            // Unloading and nulling the field releases the loading domain, and the
                            // next bulk load creates a new one through
                            // RemoteReferenceLoaderProcessor.
                            this._remoteReferenceLoader.Unload();
                            this._remoteReferenceLoader = null;
                        }
                        // Cleared so that LoadReference calls made outside a bulk load run the
                        // loader in-process.
                        this._loadFromAnotherDomain = false;
                    }
                }
                finally
                {
                    // Cleared after every bulk load, whether it finished, was stopped or failed.
                    this.NewReferencesWereAdded = false;
                    _isBusy = false;
                }
            }
            UnhandledExceptionManager.LogHandler("LoadSolutionReferences: finished.");
        }


        /// <summary>
        /// Loads all of the project references that project has.
        /// </summary>
        /// <param name="project">The project.</param>
        /// <param name="pm">Progress monitor.</param>
        /// <param name="status">If is canceled then is true</param>
        public void LoadProjectReferences(IProject project, IDoubleProgressMonitor pm, StatusTickEventArgs status)
        {
            // Called by LoadSolutionReferences or on its own; on its own, _loadFromAnotherDomain
            // is false unless a bulk load is running, and caches are built in-process.
            if (project != null)
            {
                ProjectReferencesArray refs = project.ReferencedAssemblies;
                if (refs != null)
                {
                    for (int i = 0, count = refs.Count; i < count; i++)
                    {
                        if (status != null)
                        {
                            // Stopping is checked before each reference, so a stop takes effect
                            // between references; the reference already being loaded continues
                            // through LoadReference.
                            if (status.State == StatusTickEventArgs.ThreadState.Stopping)
                                return;
                        }
                        IProjectReference reference = refs[i];
                        if (reference != null)
                        {
                            try
                            {
                                // A failure is passed to the handled-exception service and the
                                // loop goes on, so one broken reference does not keep the
                                // remaining references from loading.
                                LoadReference(reference, pm, status);
                            }
                            catch (System.Threading.ThreadAbortException exception)
                            {
                                ((IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService))).LogExceptionHandler(exception);
                                // A thread abort is logged and turned into StopRequestException,
                                // which leaves this loop and the solution loop after the finally
                                // blocks of the caller have run.
                                throw new StopRequestException();
                            }
                            catch (Exception exception)
                            {
                                ((IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService))).HandledExceptionHandler(exception);
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Loads the mscorlib reference or other reference that has path to mscorlib in its content.
        /// </summary>
        /// <param name="solution">The solution.</param>
        public void LoadMscorlibReferences(ISolution solution)
        {
            // Shares the busy guard with LoadSolutionReferences: it does nothing while a bulk load
            // runs, and a bulk load does nothing while this runs.
            if (this._isBusy) return;
            UnhandledExceptionManager.LogHandler("LoadMscorlibReferences: start...");
            if (solution != null)
            {
                this._isBusy = true;
                try
                {
                    // Init domain loader.
                    this._loadFromAnotherDomain = true;
                    try
                    {
                        ProjectListDictionary plc = solution.Projects;
                        // Searches projects in solution order and loads only the first reference
                        // whose name is exactly "mscorlib", compared case-sensitively.
                        for (int i = 0, count = plc.Count; i < count; i++)
                        {
                            IProject p = plc[i];
                            if (p != null)
                            {
                                ProjectReferencesArray refs = p.ReferencedAssemblies;
                                if (refs != null)
                                {
                                    for (int j = 0, count2 = refs.Count; j < count2; j++)
                                    {
                                        IProjectReference reference = refs[j];
                                        if (reference!= null)
                                        {
                                            if (reference.Name == "mscorlib")
                                            {
                                                // With no progress monitor and no status, this load
                                                // reports no progress and cannot be stopped through
                                                // a status.
                                                LoadReference(reference, null, null);
                                                // Returning from inside the try still runs both
                                                // finally blocks, so the domain is unloaded and
                                                // _isBusy is cleared; only the "finished" log line
                                                // is skipped on this path, and
                                                // NewReferencesWereAdded is not touched.
                                                return;
                                            }
                                        }
                                    }                                    
                                }
                            }
                        }
                    }
                    finally
                    {
                        // Unload the domain.
                        if (this._loadFromAnotherDomain && this._remoteReferenceLoader != null)
                        {
                            this._remoteReferenceLoader.Unload();
                            this._remoteReferenceLoader = null;
                        }
                        this._loadFromAnotherDomain = false;
                    }
                }
                finally
                {
                    _isBusy = false;
                }
            }
            UnhandledExceptionManager.LogHandler("LoadMscorlibReferences: finished.");
        }


        /// <summary>
        /// Loads reference with suppling status message it the reference has error.
        /// When addToOutput is true then message will displayed reagarding reference.
        /// </summary>
        /// <param name="reference">The reference.</param>
        /// <param name="pm">Progress monitor.</param>
        /// <param name="status">The status.</param>
        /// <param name="addToOutput">If true then messages are placed to the output window.</param>
        public void LoadReference(IProjectReference reference, IDoubleProgressMonitor pm, StatusTickEventArgs status, bool addToOutput)
        {
            // Saves the current flag so the override lasts only for this call and its nested
            // calls; the finally restores it even when loading throws.
            bool oldVal = _addToOutput;
            _addToOutput = addToOutput;
            try
            {
                this.LoadReference(reference, pm, status);
            }
            finally
            {
                _addToOutput = oldVal;
            }            
        }


        /// <summary>
        /// Loads reference always with messages but if exception is catched message was not displeyed.
        /// </summary>
        /// <param name="reference">The reference.</param>
        /// <param name="pm">Progress monitor.</param>
        /// <param name="status">The status.</param>
        public void LoadReference(IProjectReference reference, IDoubleProgressMonitor pm, StatusTickEventArgs status)
        {
            // A null reference does nothing and raises no event.
            if (reference != null)
            {
                // There is an error!
                if (_addToOutput)
                {
                    // A reference already marked with an error is reported and skipped only while
                    // output messages are on; with them off, the load goes ahead.
                    if (reference.Error)
                    {
                        ((OutputViewService)ServiceManager.Services.GetService(typeof(OutputViewService))).AddRow(
                            String.Format("\n  error: Cannot load metadata from '{0}' reference...", reference.Name));
                        return;
                    }
                }

                IParserService service = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));

                // None of the strings can be null!
                string dataFileName = string.Empty;
                string cacheFileName = string.Empty;
                try
                {
                    dataFileName = String.Format(DataFileNamePattern, Path.Combine(_referenceCacheDirectory, reference.Name), reference.Version);
                    cacheFileName = String.Format(CacheFileNamePattern, Path.Combine(_referenceCacheDirectory, reference.Name), reference.Version);
                }
                catch (ArgumentException argEx)
                {
                    // This catch also takes ArgumentNullException, which Path.Combine throws when
                    // the cache directory is null; the message records whichever of the two path
                    // parts is non-empty, and loading then goes on with the names unchanged.
                    string ufsReportErrMsg = @"LoadReference: ";
                    if (_referenceCacheDirectory != null)
                    {
                        if (_referenceCacheDirectory.Length > 0)
                        {
                            ufsReportErrMsg += "_referenceCacheDirectory: \"" + _referenceCacheDirectory + "\", ";
                        }
                    }
                    if (reference.Name != null)
                    {
                        if (reference.Name.Length > 0)
                        {
                            ufsReportErrMsg += "reference.Name: \"" + reference.Name + "\", ";
                        }
                    }
                    UnhandledExceptionManager.LogHandler(ufsReportErrMsg);
                    UnhandledExceptionManager.LogExceptionHandler("LoadReference: ", argEx);
                }
                catch (Exception ex)
                {
                    // Any other failure is logged as well, and loading continues.
                    UnhandledExceptionManager.LogExceptionHandler("LoadReference: ", ex);
                }

                // After UnloadService the dictionary is null, so this step is skipped and the load
                // goes straight to the cache files.
                if (service != null && _loadedAssemblies != null)
                {
                    // Assembly has already been added.
                    if (_loadedAssemblies.ContainsKey(cacheFileName))
                    {
                        // When loading is busy should not happen adding the same!
                        if (!_isBusy)
                        {
                            // Re-adds the stored stubs to the parser service without touching the
                            // files; a null value, stored when no cache files could be produced,
                            // adds nothing.
                            ClassListDictionary cld = _loadedAssemblies[cacheFileName];
                            if (cld != null)
                            {
                                for (int i = 0, count = cld.Count; i < count; i++)
                                {
                                    service.AddSystemClassToParsings(cld[i]);
                                }
                            }                            
                        }
                        // Every already loaded reference returns here, re-added or not, without
                        // raising ReferenceLoaded.
                        return;
                    }
                }

                if (_addToOutput)
                {
                    ((OutputViewService)ServiceManager.Services.GetService(typeof(OutputViewService))).AddRow(
                        String.Format("\n  Loading metadata from '{0}' reference...", reference.Name));
                }

                // First attempt reads existing cache files; the false flag keeps a miss from being
                // logged, since here a miss only means the files must be built.
                if (!LoadReferenceFromCache(cacheFileName, dataFileName, reference, pm, status, false))
                {

                    // Builds the data and cache files from the assembly; failures are logged
                    // inside and show up here only as missing files or an Error flag on the
                    // reference.
                    LoadReferenceFromAssembly(dataFileName, cacheFileName, reference, pm, status);

                    if (!reference.Error)
                    {
                        // Second attempt reads the newly written files and registers their stubs;
                        // with the true flag, a miss is logged with the reference name, its path
                        // and both file names.
                        bool status2 = LoadReferenceFromCache(cacheFileName, dataFileName, reference, pm, status, true);
                        // When a file is still missing, a null entry is stored under the cache key
                        // so later LoadReference calls take the already-loaded branch instead of
                        // running the loader again; GetSystemClassAssembly skips such entries.
                        if (!File.Exists(cacheFileName) || !File.Exists(dataFileName))
                        {
                            if (_loadedAssemblies != null)
                            {
                                try
                                {
                                    // The lock and the repeated ContainsKey keep Add from throwing
                                    // when the same key is inserted concurrently.
                                    lock (_loadedAssemblies)
                                    {
                                        if (_loadedAssemblies != null)
                                        {
                                            if (!_loadedAssemblies.ContainsKey(cacheFileName))
                                            {
                                                _loadedAssemblies.Add(cacheFileName, null);
                                            }
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    UnhandledExceptionManager.LogExceptionHandler("Load Reference->_loadedAssemblies.Add: ", ex);
                                }
                            }
                        }

                    }
                }
                // Raised for every load that gets past the error and already-loaded checks,
                // whether or not any classes were actually loaded.
                RaiseEvent();
            }
        }

        /// <summary>
        /// Unloads reference. Reference cannot be used in other project.
        /// </summary>
        /// <param name="reference">The reference.</param>
        /// <param name="pm">Progress monitor.</param>
        public void UnloadReference(IProjectReference reference, IDoubleProgressMonitor pm)
        {
            if (reference != null)
            {
                // A reference still used by another project keeps its classes, its entry and its
                // files.
                if (reference.UsedInOtherProjects())
                    return;

                // Built exactly as in LoadReference so that it matches the key the load stored.
                string cacheFileName = String.Format(CacheFileNamePattern, Path.Combine(_referenceCacheDirectory, reference.Name), reference.Version);
                string dataFileName = String.Format(DataFileNamePattern, Path.Combine(_referenceCacheDirectory, reference.Name), reference.Version);

                if (_loadedAssemblies != null)
                {
                    if (_loadedAssemblies.ContainsKey(cacheFileName))
                    {
                        // Only entries whose two cache files both still exist are unloaded; a null
                        // entry stored after a failed build has at least one file missing, so it
                        // stays in the dictionary.
                        if (File.Exists(cacheFileName))
                        {
                            if (File.Exists(dataFileName))
                            {
                                // Passes the cache path and then the data path; the data path
                                // given to the parser service there is the same string passed to
                                // CreateSystemClassStub when the stubs were read.
                                bool status = this.UnloadReferenceFromStorage(cacheFileName, dataFileName, reference, pm);
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Raise the reference loaded event.
        /// </summary>
        private void RaiseEvent()
        {
            // An event with no subscribers is null, and invoking it then would throw.
            if (ReferenceLoaded != null)
            {
                ReferenceLoaded(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Unloads the reference form the storage.
        /// </summary>
        /// <returns>Returns true if sucessful.</returns>
        private bool UnloadReferenceFromStorage(string name, string path, IProjectReference reference, IDoubleProgressMonitor loadingProgress)
        {
            // Here name is the cache file path and path is the data file path, in the order
            // UnloadReference passes them.
            bool hasError = false;
            try
            {
                // Remove it from service...
                ((IParserService)ServiceManager.Services.GetService(typeof(IParserService))).RemoveSystemClassFromParsings(path);
            }
            catch (Exception)
            {
                hasError = true;
                // The finally still runs before false is returned: it deletes both cache files,
                // ignoring delete failures, and leaves the dictionary entry in place.
                return false;
            }
            finally
            {
                // The progress monitor is marked done on success and on failure alike.
                if (loadingProgress != null)
                    loadingProgress.Done();
                if (hasError)
                {
                    try { File.Delete(name); }
                    catch { }
                    try { File.Delete(path); }
                    catch { }
                }
                else
                {
                    if (_loadedAssemblies != null)
                    {
                        if (_loadedAssemblies.ContainsKey(name))
                        {
                            // On success only the dictionary entry is removed; the cache files
                            // stay on disk, so a later load can read them again without running
                            // the loader.
                            _loadedAssemblies.Remove(name);
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Returns true if cache files needs to be updated.
        /// </summary>
        /// <param name="name">The actual cache file name.</param>
        private static bool NeedUpdateCache(string name, BinaryReader cache)
        {
            // The reader must be at the start of the cache file, because this call consumes the
            // leading Int64 and the caller reads the group count right after it.
            try
            {
                if (File.Exists(name))
                {
                    long ticks = new FileInfo(name).LastWriteTimeUtc.Ticks;
                    // The cache file begins with an Int64 holding the assembly's last write time
                    // as the loader writes it (DateTime.ToBinary of the local time); any other time
                    // means the assembly changed since the cache was written.
                    long cacheTicks = DateTime.FromBinary(cache.ReadInt64()).ToUniversalTime().Ticks;
                    // Example: if the assembly is rebuilt after the cache was written, its UTC
                    // tick count no longer equals the stored one, so the result is true; the
                    // caller then deletes both cache files and LoadReference builds them again.
                    return ticks != cacheTicks;
                }
            }
            catch (System.IO.EndOfStreamException) { }
            catch (ArgumentException)
            {
                // A stored value that DateTime.FromBinary rejects counts as outdated.
                return true;
            }
            // Reached when the assembly file is missing or the cache is too short to hold the
            // Int64; in the second case, the caller's read of the group count then fails and the
            // files are deleted, unless a stop is requested first.
            return false;
        }


        /// <summary>
        /// Loads reference from cache.
        /// </summary>
        /// <param name="cacheFileName">The cache file name.</param>
        /// <param name="dataFileName">The data file name.</param>
        /// <param name="reference">The reference.</param>
        /// <returns>Returns true if sucessful.</returns>
        private bool LoadReferenceFromCache(string cacheFileName, string dataFileName, IProjectReference reference,IDoubleProgressMonitor pm, StatusTickEventArgs status, bool addingToParsingService)
        {
            // Returns true when the stubs were read and registered, and also when a stop request
            // ended reading early; it returns false when a file is missing, when the cache cannot
            // be opened or read, is outdated, or the reference path is invalid, and in all but the
            // first case both files are deleted.
            IHandledExceptionService exceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
            // If the file exists then we can load it!
            if (File.Exists(cacheFileName))
            {
                if (File.Exists(dataFileName))
                {
                    bool hasError = false;
                    bool statusStop = false;
                    BinaryReader reader = null;
                    FileStream cacheReaderStream = null;
                    BufferedStream bufferedCacheReaderStream = null;
                    IParserService service = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
                    // Stubs are collected into this new list and are stored and registered only in
                    // the finally, after a complete read.
                    ClassListDictionary cache = new ClassListDictionary();
                    try
                    {
                        try // Get the cache reader...
                        {
                            // Shared read access lets other readers open the same cache at the
                            // same time; if opening fails, the exception is logged and the null
                            // stream leads to the error path below.
                            cacheReaderStream = File.Open(cacheFileName, FileMode.Open, FileAccess.Read, FileShare.Read);
                        }
                        catch (Exception ex)
                        {
                            exceptionService.LogExceptionHandler(ex);
                        }

                        if (cacheReaderStream == null)
                        {
                            hasError = true;
                            return false;
                        }

                        bufferedCacheReaderStream = new BufferedStream(cacheReaderStream);
                        reader = new BinaryReader(bufferedCacheReaderStream);
                        string refPath = reference.ReferencePath;
                        // The cache can be checked only against an existing assembly; without one,
                        // both files are deleted and the caller falls back to building, which will
                        // find no assembly either.
                        if (refPath != null && refPath.Length > 0 && File.Exists(refPath))
                        {
                            if (NeedUpdateCache(refPath, reader))
                            {
                                hasError = true;
                                return false;
                            }
                        }
                        else
                        {
                            exceptionService.LogHandler(@"LoadReferenceFromCache -> reference.ReferencePath is invalid: " + (refPath == null ? @"null" : refPath));
                            hasError = true;
                            return false;
                        }

                        if (status != null)
                        {
                            // A stop before reading counts as success but registers nothing, and
                            // the caller does not rebuild the files.
                            if (status.State.Equals(StatusTickEventArgs.ThreadState.Stopping))
                            {
                                statusStop = true;
                                return true;
                            }
                        }


                        try
                        { // Number of classes...
                            // After the timestamp comes a UInt32 group count, then for each group
                            // a string name and a UInt32 stub count followed by that many stubs;
                            // for example, a count of 2 with groups of 3 and 5 stubs yields 8
                            // entries in the list.
                            UInt32 numberOfClasses = reader.ReadUInt32();
                            for (UInt32 i = 0; i < numberOfClasses; ++i)
                            {
                                // Using name...
                                string usingName = reader.ReadString();

                                // Numbers of usings in one namespace using.
                                UInt32 usingsCount = reader.ReadUInt32();
                                for (UInt32 j = 0; j < usingsCount; ++j)
                                {
                                    IClassInterface classInterface = null;

                                    if (service != null)
                                    {
                                        // The parser service reads one stub's bytes from this
                                        // reader and also receives the group name and the data
                                        // file path, so these reads must stay in step with the
                                        // layout the loader wrote.
                                        classInterface = service.CreateSystemClassStub(reader, usingName, dataFileName);
                                    }

                                    cache.Add(classInterface);
                                }
                            }
                        }
                        catch (System.Threading.ThreadAbortException ex)
                        {
                            exceptionService.LogExceptionHandler(ex);
                            statusStop = true;
                            // An abort during reading is handled like a stop: the files are kept
                            // and no list is stored.
                            return true;
                        }
                        catch (Exception ex)
                        {
                            exceptionService.LogExceptionHandler(ex);
                            hasError = true;
                            // Any other read failure, such as a truncated file, marks the cache as
                            // broken, so the finally deletes both files.
                            return false;
                        }
                    }
                    finally
                    {
                        // Close the reader...
                        if (reader != null)
                        {
                            // The reader is closed first, then the buffered stream and the file
                            // stream beneath it.
                            reader.Close();
                            reader = null;
                            if (bufferedCacheReaderStream != null)
                            {
                                bufferedCacheReaderStream.Close();
                                bufferedCacheReaderStream = null;
                            }
                            if (cacheReaderStream != null)
                            {
                                cacheReaderStream.Close();
                                cacheReaderStream = null;
                            }
                        }
                        if (hasError)
                        {
                            try
                            {
                                // Delete failures are ignored; a cache file left behind is checked
                                // again on the next load.
                                File.Delete(cacheFileName);
                            }
                            catch { }
                            try
                            {
                                File.Delete(dataFileName);
                            }
                            catch { }
                        }
                        else
                        {
                            if (!statusStop)
                            {
                                try
                                {
                                    if (_loadedAssemblies != null)
                                    {
                                        lock (_loadedAssemblies)
                                        {
                                            if (_loadedAssemblies != null)
                                            {
                                                // The first list stored under a key is kept; a list
                                                // read for a key that already exists is not stored,
                                                // but its stubs are still handed to the parser
                                                // service below.
                                                if (!_loadedAssemblies.ContainsKey(cacheFileName))
                                                {
                                                    _loadedAssemblies.Add(cacheFileName, cache);
                                                }
                                            }
                                        }
                                    }

                                }
                                catch (Exception ex)
                                {
                                    UnhandledExceptionManager.LogExceptionHandler("_loadedAssemblies.Add: ", ex);
                                }

                                {
                                    int cacheCount = cache.Count;
                                    for (int i = 0; i < cacheCount; i++)
                                    {
                                        if (service != null)
                                        {
                                            // Every stub that was read is registered with the
                                            // parser service; this runs in the finally, after the
                                            // try has already chosen its return value.
                                            service.AddSystemClassToParsings(cache[i]);
                                        }                                    
                                    }                                
                                }
                            }
                        }
                    }
                    return true;
                }
            }
            // Reached only when one of the two files is missing, in which case no file is deleted;
            // the miss is logged only on the second attempt after a build, where it means the
            // build produced no cache.
            if (addingToParsingService)
            {
                try
                {
                    UnhandledExceptionManager.LogHandler("Unable to load reference: "
                        + (reference.Name != null ? reference.Name : "null") + ", path: "
                        + (reference.ReferencePath != null ? reference.ReferencePath : "null") + ", cacheFileName: " + cacheFileName + ", dataFileName: " + dataFileName);
                }
                catch (Exception ex)
                {
                    exceptionService.LogExceptionHandler(ex);
                }
            }
            return false;
        }


        /// <summary>
        /// Loads reference from assembly.
        /// </summary>
        /// <param name="dataFileName">The data file name.</param>
        /// <param name="cacheFileName">The cache file name.</param>
        /// <param name="reference">The reference.</param>
        private void LoadReferenceFromAssembly(string dataFileName, string cacheFileName, IProjectReference reference, IDoubleProgressMonitor pm, StatusTickEventArgs status)
        {
            // Load from server...
            string refFileName = reference.ReferencePath;

            // As in LoadReference, an Error flag stops the build only while output messages are
            // on.
            if (_addToOutput)
            {
                if (reference.Error)
                {
                    UnhandledExceptionManager.LogHandler("LoadReferenceFromAssembly->reference has error: " + (reference != null && reference.Name != null ? reference.Name : string.Empty));

                    ((OutputViewService)ServiceManager.Services.GetService(typeof(OutputViewService))).AddRow(
                        String.Format("\n  error: Cannot load metadata from '{0}' reference...", reference.Name));
                    return;
                }
            }

            // A null, empty or missing assembly path builds nothing and returns quietly; the
            // caller then finds no new files.
            if (refFileName != null)
            {
                if (refFileName.Length > 0)
                {
                    if (File.Exists(refFileName))
                    {
                        try
                        {
                            //Start reference loadiong process...
                            if (_loadFromAnotherDomain)
                            {
                                // Invokes the loader's LoadAssembly by name inside the loading
                                // domain, passing the assembly path, both output file names and
                                // the log file name; that domain is used only while a
                                // solution-level load has _loadFromAnotherDomain set.
                                object oRef = RemoteReferenceLoaderProcessor.Run("LoadAssembly", refFileName, dataFileName, cacheFileName, UnhandledExceptionManager.LogFileName);
                            }
                            else
                            {
                                // Outside the solution-level loads, the same loader type runs in
                                // the current domain with the same arguments.
                                TalreLio.References.RemoteLoader loader = new TalreLio.References.RemoteLoader();
                                loader.LoadAssembly(refFileName, dataFileName, cacheFileName, UnhandledExceptionManager.LogFileName);
                            }
                        }
                        catch (Exception ex)
                        {
                            // Load failures are logged and not rethrown; LoadReference learns of
                            // them only through missing cache files.
                            IHandledExceptionService exceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                            exceptionService.LogHandler("LoadReferenceFromAssembly-> error loading reference: ");
                            exceptionService.LogExceptionHandler(ex);
                        }
                    }
                } // Reference does not exist...
            }
        }



        /// <summary>
        /// Creates the context service.
        /// </summary>
        private void CreateContextService()
        {
            // If anything here fails, the error is handled and _referenceCacheDirectory stays
            // null; every later Path.Combine with it then throws, and LoadReference logs this and
            // goes on with empty file names.
            try
            {
                // Example: with the CacheDirectory property resolving to folder F, cache files go
                // to F\<Constants.CompanyShortName>\Cache; the value passed in as the fallback is
                // the LocalApplicationData folder.
                string referenceCacheDirectory = Path.Combine(((IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService))).GetProperty("CacheDirectory", Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData)),
                    Constants.CompanyShortName);
                if (!Directory.Exists(referenceCacheDirectory))
                {
                    DirectoryInfo cacheDi = Directory.CreateDirectory(referenceCacheDirectory);
                }
                this._referenceCacheDirectory = Path.Combine(referenceCacheDirectory, CacheDirName);
                if (!Directory.Exists(this._referenceCacheDirectory))
                {
                    DirectoryInfo cacheDi = Directory.CreateDirectory(this._referenceCacheDirectory);
                }
            }
            catch (Exception ex)
            {
                ((IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService))).HandledExceptionHandler(ex);
            }
        }


        /// <summary>
        /// Initialize service.
        /// </summary>
        public override void InitializeService()
        {
            // The cache directory must be set before any load, because every cache file name is
            // built from it.
            CreateContextService();
            IPropertyService ps = (IPropertyService) ServiceManager.Services.GetService(typeof(IPropertyService));
            // Sets the default for LoadReference's output messages; the four-argument
            // LoadReference can override it for a single call.
            _addToOutput = ps.GetProperty("PlaceMessagesToOutputWindow", false);

            ProjectService projectService = (ProjectService)ServiceManager.Services.GetService(typeof(ProjectService));
            if (projectService!= null)
            {
                // With this subscription, every solution close empties the dictionary of loaded
                // stub lists.
                projectService.SolutionClosed +=
                    new SolutionEventHandler(projectService_SolutionClosed);
            }
        }


        /// <summary>
        /// When unloads.
        /// </summary>
        public override void UnloadService()
        {
            Clear();

            ProjectService projectService = (ProjectService)ServiceManager.Services.GetService(typeof(ProjectService));
            if (projectService!= null)
            {
                // Removing a newly created delegate works because delegates with the same target
                // and method compare equal.
                projectService.SolutionClosed -=
                    new SolutionEventHandler(projectService_SolutionClosed);
            }

            if (_loadedAssemblies != null)
            {
                _loadedAssemblies.Clear();
            }
            // With the field null, later loads skip the already-loaded check and the storing of
            // stub lists, and GetSystemClassAssembly returns null.
            _loadedAssemblies = null;
        }


        /// <summary>
        /// On solution closed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event arguments.</param>
        void projectService_SolutionClosed(object sender, SolutionEventArgs e)
        {
            if (_loadedAssemblies != null)
            {
                // Only the dictionary is emptied; cache files stay on disk and classes already
                // registered with the parser service are not removed here, so the next solution
                // reads its references from the files again.
                _loadedAssemblies.Clear();
            }
        }
    }
}
