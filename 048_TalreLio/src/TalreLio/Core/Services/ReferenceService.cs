/*
 * Turns a solution's assembly references into class stubs for the parser service, using a pair of
 * files per reference in a cache directory. For each reference, LoadReference first checks an
 * in-memory dictionary keyed by the ".cache" path. It then tries to read the binary cache, and
 * only if that fails asks a RemoteLoader to write the files from the assembly, then reads them
 * again. Stubs read from disk are stored in the dictionary and handed to the parser;
 * UnloadReference and solution closing take them out. InitializeService must run first, because it
 * sets the cache directory and the output flag that the load paths read.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;

using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Threading;

namespace TalreLio.Core.Services
{
    /// <summary>
    /// Service that owns the reference cache. Batch loads guard themselves with _isBusy and share
    /// one lazily created remote loader for the whole batch.
    /// </summary>
    [Serializable()]
    public sealed class ReferenceService : AbstractService, IReferenceService
    {
        /// <summary>
        /// True only while LoadSolutionReferences or LoadMscorlibReferences is running. It makes
        /// LoadReferenceFromAssembly go through RemoteReferenceLoaderProcessor instead of a local
        /// loader.
        /// </summary>
        bool _loadFromAnotherDomain = false;
        /// <summary>
        /// Created on first use within a batch. The batch methods unload it and set it back to null
        /// in their finally blocks, so each batch gets a fresh one.
        /// </summary>
        TalreLio.Core.Utils.RemoteLoader _remoteReferenceLoader;
        /// <summary>
        /// Lazy accessor. It builds the loader from a domain name plus an assembly name and a type
        /// name, and reuses it until a batch method resets the field.
        /// </summary>
        private TalreLio.Core.Utils.RemoteLoader RemoteReferenceLoaderProcessor
        {
            get
            {
                if(_remoteReferenceLoader == null)
                    _remoteReferenceLoader = new TalreLio.Core.Utils.RemoteLoader(Constants.ApplicationName + " Reference Loading Domain", "TalreLio.CodeItRight.References", "TalreLio.References.RemoteLoader");
                return _remoteReferenceLoader;
            }
        }

        /// <summary>
        /// Maps a reference's ".cache" path to the stubs read for it. A null value is a placeholder
        /// meaning generation was tried but left no usable files, so later LoadReference calls stop
        /// early.
        /// </summary>
        private AssemblyListDictionary _loadedAssemblies = new AssemblyListDictionary();
		
        /// <summary>
        /// FileFormat yields "&lt;dir&gt;\&lt;name&gt;_&lt;version&gt;.data" and CacheFileFormat
        /// yields "&lt;dir&gt;\&lt;name&gt;_&lt;version&gt;.cache". Every method in this class
        /// builds both names with the same pattern, so the dictionary keys and file names stay
        /// consistent.
        /// </summary>
        private const string

FileFormat = "{0}_{1}.data",
CacheFileFormat = "{0}_{1}.cache",
CacheDirectoryName = "Cache";
		
private static readonly DateTime _wpiMachinaSinsDate = new DateTime(2007, 3, 28);
		
        /// <summary>
        /// Controls whether loading writes progress and error rows to the output view. It is read
        /// from a property at startup and swapped temporarily by the four-argument LoadReference.
        /// </summary>
        private bool _addToOutput;

        /// <summary>
        /// Raised after each LoadReference call that gets past the dictionary check, whether or not
        /// the cache load succeeded.
        /// </summary>
        public event EventHandler ReferenceLoaded;

        /// <summary>
        /// This class only resets this flag, to false, at the end of LoadSolutionReferences.
        /// </summary>
        public bool NewReferencesWereAdded
        {
            get;
            set;
        }

        /// <summary>
        /// Set by InitializeCacheDirectory to "&lt;CacheDirectory
        /// property&gt;\&lt;company&gt;\Cache". It stays null if that setup failed.
        /// </summary>
        private string _referenceCacheDirectory;
        private bool _isBusy = false;
        /// <summary>
        /// Reports that a batch load is running. While it is true, new batch calls return at once,
        /// and LoadReference does not re-add dictionary hits to the parser.
        /// </summary>
        public bool IsBusy
        {
            get { return _isBusy; }
        }

        /// <summary>
        /// Always computes the default location under LocalApplicationData. It does not read the
        /// "CacheDirectory" property that InitializeCacheDirectory honours.
        /// </summary>
        public static string ReferenceCacheDirectory
        {
            get
            {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), Path.Combine(Constants.CompanyShortName, CacheDirectoryName));
            }
        }

        /// <summary>
        /// Checks whether a system class belongs to one of the loaded references.
        /// </summary>
        /// <param name="systemType"></param>
        /// <returns>The path of the reference that holds the class, else null.</returns>
        public string GetSystemClassAssembly(IType systemType)
        {
            // Scans every cached assembly's stub list for a class with the same fully qualified
            // name. Placeholder entries with null lists are skipped. On the first match it returns
            // whatever GetSystemTypeAssemblyName gives for that key, even null, and stops
            // searching.
            if (this._loadedAssemblies != null)
            {
                // for a lib
                foreach (KeyValuePair<string, ClassListDictionary> item in this._loadedAssemblies)
                {
                    ClassListDictionary assembly = item.Value;

                    if (assembly != null)
                    {
                        int cntItems = assembly.Count;

                        for (int i = 0; i < cntItems; i++)
                        {
                            // Both sides are cast to IClassContent, so the stubs and the argument
                            // must implement it or the cast throws.
                            if (((IClassContent)(assembly[i])).FullyQualifiedName == ((IClassContent)systemType).FullyQualifiedName)
                            {
                                // return a file name - key
                                return GetSystemTypeAssemblyName(item.Key);
                            }
                        }
                    }
                }
            }

            return null;
        }

        // gets an assembly name from obj. model to save on harddisk
        // 1. Get an assembly name: full path (item.Key)
        // 2. Find this reference in references of every project
        // 3. Returns the name of a reference

        private string GetSystemTypeAssemblyName(string itemKey)
        {
            // Uses the ".cache" pattern because dictionary keys are ".cache" paths.
            const string FILE_MASK = CacheFileFormat;
            // 1
            IProjectService prjServ = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
            // With no open solution there are no references to match, so the result is null.
            if(prjServ.CurrentOpenSolution!=null)
            {
                ProjectListDictionary projects = prjServ.CurrentOpenSolution.Projects;
                int count = projects.Count;
                // 2
                for(int i = 0; i < count; i++)
                {
                    IProject prj = projects[i];
                    if(prj != null)
                    {
                        ProjectReferencesArray references = prj.ReferencedAssemblies;
                        if(references != null)
                        {
                            int refCount = references.Count;
                            for(int j = 0; j < refCount; j++)
                            {
                                IProjectReference reference = references[j];
                                if(reference != null)
                                {
                                    string fileName = String.Format(CultureInfo.InvariantCulture, FILE_MASK, Path.Combine(_referenceCacheDirectory, reference.Name), reference.Version);

                                    // Compares ignoring case under the current culture. The first
                                    // reference in project order whose rebuilt key matches
                                    // supplies the path.
                                    if(String.Compare(fileName, itemKey, StringComparison.CurrentCultureIgnoreCase) == 0)
                                    {
                                        // 3
                                        return reference.ReferencePath;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return null;
        }

        public void LoadSolutionReferences(ISolution solution,
                                           IDoubleProgressMonitor pm,
                                           StatusTickEventArgs status)
        {
            // Re-entrant or overlapping batch calls are ignored rather than queued.
            if (this._isBusy)
            {
                return;
            }
            UnhandledExceptionManager.LogHandler("LoadSolutionReferences: start...");
            if (solution != null)
            {
                this._isBusy = true;
                try
                {
                    // Routes every assembly read in this batch through the shared remote loader.
                    this._loadFromAnotherDomain = true;
                    try
                    {
                        ProjectListDictionary projects = solution.Projects;
                        int count = projects.Count;
                        for (int i = 0; i < count ; ++i)
                        {
                            IProject project = projects[i];
                            if (project != null)
                            {
                                // Each project's references load one by one. Errors for single
                                // references are handled inside, so one bad reference does not
                                // stop the batch.
                                LoadProjectReferences(project, pm, status);								
                            }
                        }						
                    }
                    finally
                    {
                        // The inner finally ends the remote loader even when loading throws, so
                        // the next batch starts a new one.
                        if (this._loadFromAnotherDomain)
                        {
                            if (this._remoteReferenceLoader != null)
                            {
                                this._remoteReferenceLoader.Unload();
                                this._remoteReferenceLoader = null;
                            }
                            this._loadFromAnotherDomain = false;
                        }
                    }
                }
                finally
                {
                    // The outer finally clears the busy flag on every exit path, so a failed batch
                    // does not block later ones.
                    NewReferencesWereAdded = false;
                    this._isBusy = false;					
                }
            }
            UnhandledExceptionManager.LogHandler("LoadSolutionReferences: finished.");
        }

        public void LoadProjectReferences(IProject project,
                                          IDoubleProgressMonitor pm,
                                          StatusTickEventArgs status)
        {
            if (project != null)
            {
                ProjectReferencesArray references = project.ReferencedAssemblies;
                if (references != null)
                {
                    int count = references.Count;
                    for (int i = 0; i < count; i++)
                    {							
                        // Cancellation is checked before each reference. A stopped state returns
                        // at once, leaving the references already loaded in place.
                        if ( status != null )
                        {
                            if ( status.State == StatusTickEventArgs.ThreadState.Stopped )
                            {
                                return;
                            }
                        }
                        IProjectReference reference = references[i];
                        if (reference != null)
                        {							
                            try
                            {
                                LoadReference(reference, pm, status);
                            }
                            catch (ThreadAbortException ex)
                            {
                                IHandledExceptionService handledServ = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                                handledServ.LogExceptionHandler(ex);

                                throw new StopRequestException();
                            }
                            catch (System.Exception ex)
                            {
                                IHandledExceptionService handledServ = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                                handledServ.HandledExceptionHandler(ex);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Loads only the mscorlib reference of the solution.
        /// </summary>
        public void LoadMscorlibReferences(ISolution solution)
        {
            // Same busy guard and remote-loader lifetime as LoadSolutionReferences, but it does
            // not reset NewReferencesWereAdded.
            if (this._isBusy)
            {
                return;
            }
            UnhandledExceptionManager.LogHandler("LoadMscorlibReferences: start...");
            if (solution != null)
            {
                this._isBusy = true;
                try
                {
                    this._loadFromAnotherDomain = true;
                    try
                    {
                        ProjectListDictionary projects = solution.Projects;
                        int count = projects.Count;
                        for (int i = 0; i < count ; ++i)
                        {
                            IProject project = projects[i];
                            if (project != null)
                            {								
                                ProjectReferencesArray references = project.ReferencedAssemblies;
                                if (references != null)
                                {
                                    int referencesCount = references.Count;
                                    for (int i2 = 0; i2 < referencesCount; i2++)
                                    {
                                        IProjectReference reference = references[i2];
                                        if (reference != null)
                                        {
                                            // Ordinal, case-sensitive match on the name. Only the
                                            // first "mscorlib" found across all projects is
                                            // loaded, with no progress monitor or status.
                                            if (reference.Name == "mscorlib")
                                            {
                                                LoadReference(reference, null, null);
                                                // Returning here still runs both finally blocks,
                                                // which unload the loader and clear the busy flag.
                                                // It skips the "finished" log line.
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
                        if (this._loadFromAnotherDomain)
                        {
                            if (this._remoteReferenceLoader != null)
                            {
                                this._remoteReferenceLoader.Unload();
                                this._remoteReferenceLoader = null;
                            }
                            this._loadFromAnotherDomain = false;
                        }
                    }
                }
                finally
                {
                    this._isBusy = false;					
                }
            }
            UnhandledExceptionManager.LogHandler("LoadMscorlibReferences: finished.");
        }

        public void LoadReference(IProjectReference reference, IDoubleProgressMonitor pm, StatusTickEventArgs status, bool addToOutput)
        {
            // Saves the current flag and restores it in finally, so the override lasts only for
            // this one call even if loading throws.
            bool temp = this._addToOutput;
            this._addToOutput = addToOutput;
            try
            {
                LoadReference(reference, pm, status);
            }
            finally
            {
                this._addToOutput = temp;
            }
        }

        public void LoadReference(IProjectReference reference, IDoubleProgressMonitor pm, StatusTickEventArgs status)
        {
            if (reference != null)
            {
                // A reference already marked as erroneous is reported and skipped, but only when
                // output messages are on. Otherwise it falls through to the normal load path.
                if (this._addToOutput)
                {
                    if (reference.Error)
                    {
                        OutputViewService outputService = (OutputViewService)ServiceManager.Services.GetService(typeof(OutputViewService));
                        outputService.AddRow( String.Format("\n  error: Cannot loading metadata from \'{0}\' reference...", reference.Name));
                        return;
                    }
                }

                IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));

                string cacheFileName = string.Empty;
                string fileName = string.Empty;
                try
                {
                    // cacheFileName gets the ".data" name and fileName the ".cache" name. The
                    // ".cache" name is the dictionary key and the file read by
                    // LoadReferenceFromCache.
                    cacheFileName = String.Format(CultureInfo.InvariantCulture, FileFormat, Path.Combine(_referenceCacheDirectory, reference.Name), reference.Version);
                    fileName = String.Format(CultureInfo.InvariantCulture, CacheFileFormat, Path.Combine(_referenceCacheDirectory, reference.Name), reference.Version);				
                }
                catch(ArgumentException ex) 
                {
                    string msg = "LoadReference: ";
                    if ( _referenceCacheDirectory != null )
                        if(_referenceCacheDirectory.Length > 0)
                            msg += "_referenceCacheDirectory: \"" + _referenceCacheDirectory + "\", ";
                    if(reference.Name != null)
                        if(reference.Name.Length > 0)
                            msg += "reference.Name: \"" + reference.Name + "\", ";
                    UnhandledExceptionManager.LogHandler(msg);
                    UnhandledExceptionManager.LogExceptionHandler("LoadReference: ", ex);
                }
                catch(System.Exception ex) 
                {
                    UnhandledExceptionManager.LogExceptionHandler("LoadReference: ", ex);
                }
                if (parserService != null && _loadedAssemblies != null)
                {
                    // A known key, placeholder included, ends the load here without raising
                    // ReferenceLoaded.
                    if ( _loadedAssemblies.ContainsKey(fileName) )
                    {
                        // Outside a batch, the stubs already stored for this key are registered
                        // with the parser again. During a batch they are not.
                        if ( !_isBusy )
                        {
                            // get fresh instaces
                            ClassListDictionary classes = _loadedAssemblies[fileName];
                            if(classes != null)
                            {
                                int count = classes.Count;
                                for(int i = 0; i < count; i++)
                                    parserService.AddSystemClassToParsings((IClassBase)classes[i]);
                            }
                        }
                        return; // we are done here.
                    }
                }

                if (this._addToOutput)
                {
                    OutputViewService outputService = (OutputViewService)ServiceManager.Services.GetService(typeof(OutputViewService));
                    outputService.AddRow(String.Format("\n  Loading metadata from \'{0}\' reference...", reference.Name));
                }

                // First try: an existing, up-to-date cache. A false result means the files are
                // missing, stale, unreadable, or could not be opened.
                if ( this.LoadReferenceFromCache( fileName,
                                                  cacheFileName,
                                                  reference,
                                                  pm, 
                                                  status,
                                                  false ) == false)
                {
                    // Writes the files from the assembly. The ".data" path goes in the first
                    // argument slot and the ".cache" path in the second.
                    LoadReferenceFromAssembly(cacheFileName, fileName, reference, pm, status);
                    if(!reference.Error)
                    {
                        // Second try reads the freshly written files, with addToOutput true so a
                        // failure is logged.
                        this.LoadReferenceFromCache( fileName, cacheFileName, reference, pm, status, true );

                        // If generation left either file missing, a null placeholder is recorded
                        // under the key, so later calls stop at the dictionary check instead of
                        // regenerating.
                        if ( !File.Exists( fileName ) || !File.Exists( cacheFileName ) )
                        {
                            if ( this._loadedAssemblies != null )
                            {
                                try
                                {
                                    // Locks the dictionary, as LoadReferenceFromCache does, and
                                    // re-checks the field inside because UnloadService can set it
                                    // to null.
                                    lock ( this._loadedAssemblies ) 
                                    {
                                        if ( this._loadedAssemblies != null )
                                        {
                                            if ( !this._loadedAssemblies.ContainsKey( fileName ) )
                                            {
                                                this._loadedAssemblies[fileName] = null;
                                            }
                                        }
                                    }
                                }								
                                catch(System.Exception ex) 
                                {
                                    UnhandledExceptionManager.LogExceptionHandler("Load Reference->_loadedAssemblies.Add: ", ex);
                                }
                            }
                        }
                    }
                }

                OnReferenceLoaded();
            }
        }

        /// <summary>
        /// References still used by another project are kept loaded.
        /// </summary>
        public void UnloadReference(IProjectReference reference, IDoubleProgressMonitor pm)
        {
            if (reference == null)
            {
                return;
            }
            if (reference.UsedInOtherProjects())
            {
                return;
            }
            string cacheFileName = String.Format(CultureInfo.InvariantCulture, FileFormat, Path.Combine(_referenceCacheDirectory, reference.Name), reference.Version);
            string fileName = String.Format(CultureInfo.InvariantCulture, CacheFileFormat, Path.Combine(_referenceCacheDirectory, reference.Name), reference.Version);
            if ( this._loadedAssemblies != null )
            {
                // Only unloads when the key is known and both cache files exist. Placeholder
                // entries whose files are gone are left as they are.
                if ( this._loadedAssemblies.ContainsKey( fileName ) )
                {
                    if ( File.Exists( fileName ) )
                    {
                        if ( File.Exists( cacheFileName ) )
                        {
                            this.UnloadReferenceFromCache( fileName,
                                                           cacheFileName,
                                                           reference,
                                                           pm );
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Called by UnloadService. It currently does nothing.
        /// </summary>
        public void Clear()
        {
        }

        #region Private class methods

        /// <summary>
        /// Raises the event with empty arguments when at least one handler is attached.
        /// </summary>
        private void OnReferenceLoaded()
        {
            if ( this.ReferenceLoaded != null )
            {
                this.ReferenceLoaded( this,
                                      EventArgs.Empty );
            }
        }

        /// <summary>
        /// Returns false when the parser throws while removing the stubs. In that case the finally
        /// deletes both cache files, so the next load rebuilds them from the assembly. On success
        /// it removes the key from the dictionary instead and returns true.
        /// </summary>
        private bool UnloadReferenceFromCache(string fileName,
                                              string cacheFileName,
                                              IProjectReference reference,
                                              IDoubleProgressMonitor pm)
        {
            bool isError = false;
            try
            {
                IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
                // Stubs are removed by the ".data" path, which is the same value
                // LoadReferenceFromCache passes as each stub's source to CreateSystemClassStub.
                parserService.RemoveSystemClassFromParsings( cacheFileName );
            }
            catch(System.Exception)
            {
                isError = true;
                return false;
            }
            finally
            {
                // The progress monitor is marked done on both the success and failure paths.
                if ( pm != null )
                {
                    ((IProgressMonitor)pm).Done();
                }

                if(isError)
                {
                    try
                    {
                        File.Delete( fileName );
                    }
                    catch{}
                    try
                    {
                        File.Delete( cacheFileName );
                    }
                    catch{}
                }
                else if(this._loadedAssemblies != null)
                {
                    if(this._loadedAssemblies.ContainsKey(fileName))
                        this._loadedAssemblies.Remove(fileName);
                }
            }
            return true;
        }

        /// <summary>
        /// Reads the leading Int64 of the cache stream and compares it with the assembly's
        /// last-write ticks. Any difference counts as expired. The read advances the stream, so the
        /// caller's later reads start after it.
        /// </summary>
        private static bool CheckCacheFileHasExpired(string referencePath, BinaryReader binaryReader)
        {
            try
            {
                if ( File.Exists( referencePath ) )
                {
                    DateTime t = File.GetLastWriteTime( referencePath );
                    long ticksTemp = t.Ticks;
                    long ticksCache = binaryReader.ReadInt64();
                    return ticksTemp != ticksCache;
                }
            }
            catch(EndOfStreamException)
            {
                // Broken cache (unexpected end of file).
            }
            catch(ArgumentException) // for "*.*"
            {
                // An argument error on the path counts as expired.
                return true;
            }
            return false;
        }

        /// <summary>
        /// Reads the ".cache" file, whose layout is: Int64 assembly timestamp, UInt32 namespace
        /// count, then for each namespace a length-prefixed string, a UInt32 class count and that
        /// many class records. It returns true on success or cancellation, false on any failure.
        /// </summary>
        private bool LoadReferenceFromCache( string fileName,
                                             string cacheFileName,
                                             IProjectReference reference,
                                             IDoubleProgressMonitor pm,
                                             StatusTickEventArgs status,
                                             bool addToOutput)
        {
            IHandledExceptionService exService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
            if (File.Exists(fileName))
            {
                if (File.Exists(cacheFileName))
                {
                    bool hasError = false;
                    bool isCanceled = false;
                    BinaryReader reader = null;
                    FileStream stream = null;
                    BufferedStream buffer = null;
                    IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
                    // Stubs collect here and are published only after the whole file has been read
                    // without error or cancellation.
                    ClassListDictionary _temp = new ClassListDictionary();
                    try
                    {
                        try
                        {
                            stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
                        }
                        catch(System.Exception ex)
                        {
                            exService.LogExceptionHandler(ex);
                        }
                        // An open failure is logged above and reported as false. The files are
                        // deleted because hasError is set.
                        if (stream == null)
                        {
                            hasError = true;
                            return false;
                        }
                        buffer = new BufferedStream(stream);
                        reader = new BinaryReader(buffer);

                        string referencePath = reference.ReferencePath;
                        // A stale cache, or a reference path that is empty or missing, marks the
                        // files for deletion. The caller then tries to regenerate them.
                        if(referencePath != null && referencePath.Length > 0 && File.Exists(referencePath))
                        {
                            if(CheckCacheFileHasExpired(referencePath, reader))
                            {
                                hasError = true;
                                return false;
                            }
                        }
                        else
                        {
                            exService.LogHandler("LoadReferenceFromCache -> reference.ReferencePath is invalid: " + (referencePath==null ? "null" : referencePath));
                            hasError = true;
                            return false;
                        }

                        // Cancellation before reading returns true, so the caller does not
                        // regenerate. Nothing is stored, and the files are kept.
                        if ( status != null )
                        {
                            if ( status.State == StatusTickEventArgs.ThreadState.Stopped )
                            {
                                isCanceled = true;
                                return true;
                            }
                        }

                        try
                        {
                            uint libCount = reader.ReadUInt32();
                            for (uint libIndex = 0; libIndex < libCount ; ++libIndex)
                            {
                                string nameSpace = reader.ReadString();
                                uint classCount = reader.ReadUInt32();
                                for (uint classIndex = 0; classIndex < classCount ; ++classIndex)
                                {
                                    ISystemClass systemClass = null;
                                    IParserService ps = parserService;
                                    if ( ps != null )
                                    {
                                        // The parser reads each class record itself from the
                                        // shared reader, so the loop's position in the stream
                                        // depends on it consuming exactly one record.
                                        systemClass = ps.CreateSystemClassStub( reader,
                                                                                nameSpace,
                                                                                cacheFileName );
                                    }
                                    _temp.Add((IClassInterface)systemClass);
                                }
                            }
                        }
                        catch(System.Threading.ThreadAbortException ex)
                        {
                            exService.LogExceptionHandler(ex);
                            isCanceled = true;
                            return true;
                        }
                        catch(System.Exception ex)
                        {
                            exService.LogExceptionHandler(ex);
                            hasError = true;
                            return false;
                        }
                    }
                    finally
                    {
                        // Closes the reader, then the buffer and the stream. Nothing needs closing
                        // if the stream never opened, because then the reader is null too.
                        if (reader != null)
                        {
                            reader.Close();
                            reader = null;
                            if (buffer != null) {buffer.Close(); buffer = null;}
                            if (stream != null) {stream.Close(); stream = null;}
                        }
                        // Deleting both files forces the next LoadReference to rebuild them from
                        // the assembly.
                        if(hasError)
                        {
                            try
                            {
                                File.Delete( fileName );
                            }
                            catch{}
                            try
                            {
                                File.Delete( cacheFileName );
                            }
                            catch{}
                        }
                        else if(!isCanceled)
                        {
                            try
                            {
                                if ( this._loadedAssemblies != null )
                                {
                                    lock ( this._loadedAssemblies ) 
                                    {
                                        if ( this._loadedAssemblies != null )
                                        {
                                            // The first list stored for a key is kept. Every stub
                                            // just read is still passed to the parser below, even
                                            // when an earlier list was already stored.
                                            if ( !this._loadedAssemblies.ContainsKey( fileName ) )
                                            {
                                                this._loadedAssemblies[fileName] = _temp;
                                            }
                                        }
                                    }
                                }
                            }
                            catch(System.Exception ex) 
                            {
                                UnhandledExceptionManager.LogExceptionHandler("_loadedAssemblies.Add: ", ex);
                            }
                            for(int i = 0, cnt = _temp.Count; i < cnt; i++)
                            {
                                IParserService ps = parserService;
                                if ( ps != null )
                                {
                                    ps.AddSystemClassToParsings((IClassBase)_temp[i]);
                                }
                            }
                        }
                    }
                    return true;
                }
            }
            // Reached only when one of the two files is missing. A failure is logged only when the
            // caller asks for it, as the second try in LoadReference does.
            if (addToOutput)
            {
                try
                {
				
                    UnhandledExceptionManager.LogHandler("Unable to load reference: " + (reference.Name != null ? reference.Name : "null")
                                                         + ", path: " + (reference.ReferencePath != null ? reference.ReferencePath : "null")
                                                         + ", cacheFileName: " + fileName
                                                         + ", dataFileName: " + cacheFileName);
                }
                catch(System.Exception ex) 
                {
                    exService.LogExceptionHandler(ex);
                }
            }

            return false;
        }

        private void LoadReferenceFromAssembly(string cacheFileName,
                                               string dataFileName,
                                               IProjectReference reference,
                                               IDoubleProgressMonitor pm,
                                               StatusTickEventArgs status)
        {
            // The parameter named cacheFileName receives the ".data" path and dataFileName the
            // ".cache" path. Both are passed on to the loader in that order.
            string referencePath = reference.ReferencePath;
            // Same erroneous-reference check as in LoadReference, with an extra log line.
            if ( this._addToOutput )
            {
                if ( reference.Error )
                {
                    UnhandledExceptionManager.LogHandler( "LoadReferenceFromAssembly->reference has error: " + (reference == null ? "" : reference.Name==null ? "": reference.Name));
                    OutputViewService outputService = (OutputViewService)ServiceManager.Services.GetService(typeof(OutputViewService));
                    outputService.AddRow(String.Format("\n  error: Cannot loading metadata from \'{0}\' reference...", reference.Name));
                    return;
                }
            }
            // Nothing is generated unless the path is non-empty and the assembly file exists. The
            // caller then sees missing files and records a placeholder.
            if (referencePath != null)
            {
                if (referencePath.Length > 0)
                {
                    if (File.Exists(referencePath))
                    {
                        try
                        {
                            // During a batch, the call goes by method name through the shared
                            // remote loader. Otherwise a local RemoteLoader does the same work in
                            // the current domain.
                            if(this._loadFromAnotherDomain)
                            {
                                this.RemoteReferenceLoaderProcessor.Run(
                                    "LoadAssembly",
                                    new object[] {
                                        referencePath,
                                        cacheFileName,
                                        dataFileName,
                                        UnhandledExceptionManager.LogFileName });
                            }
                            else
                            {
                                TalreLio.References.RemoteLoader loader = new TalreLio.References.RemoteLoader();
                                loader.LoadAssembly( referencePath,
                                                     cacheFileName,
                                                     dataFileName,
                                                     UnhandledExceptionManager.LogFileName );
                            }
                        }
                        catch(System.Exception ex)
                        {
                            IHandledExceptionService exService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                            exService.LogHandler("LoadReferenceFromAssembly-> error loading reference: ");
                            exService.LogExceptionHandler(ex);
                        }
                    }
                }
            }
        }

        #endregion

        private void InitializeCacheDirectory()
        {
            try
            {
                IPropertyService propService = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));

                // The base folder comes from the "CacheDirectory" property, falling back to
                // LocalApplicationData. Both the company folder and the Cache folder under it are
                // created if missing.
                string baseDirectory = propService.GetProperty(
                    "CacheDirectory", Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData));

                string companyDirectory = Path.Combine(baseDirectory, Constants.CompanyShortName);

                if(!Directory.Exists(companyDirectory))
                    Directory.CreateDirectory(companyDirectory);

                this._referenceCacheDirectory = Path.Combine(
                    companyDirectory, CacheDirectoryName);

                if(!Directory.Exists(this._referenceCacheDirectory))
                {
                    Directory.CreateDirectory(this._referenceCacheDirectory);
                }
            }
            catch(System.Exception ex)
            {
                IHandledExceptionService handledServ = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                handledServ.HandledExceptionHandler(ex);
            }
        }

        public override void InitializeService()
        {
            // The cache directory must be set before any load builds file names. The output flag
            // is then read, defaulting to false.
            InitializeCacheDirectory();
            IPropertyService propService = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
            this._addToOutput = propService.GetProperty(@"PlaceMessagesToOutputWindow", false);
            ProjectService prjService = (ProjectService)ServiceManager.Services.GetService(typeof(ProjectService));
            // Subscribes so that closing a solution empties the dictionary. UnloadService removes
            // the same handler.
            if(prjService != null) prjService.SolutionClosed += new SolutionEventHandler(this.OnSolutionClosed ); 
        }

        public override void UnloadService()
        {
            Clear();
            ProjectService prjService = (ProjectService)ServiceManager.Services.GetService(typeof(ProjectService));
            // Removing a new delegate with the same target and method detaches the handler added
            // in InitializeService.
            if(prjService != null) prjService.SolutionClosed -= new SolutionEventHandler(this.OnSolutionClosed ); 
            if(_loadedAssemblies != null)
                _loadedAssemblies.Clear();
            // With the dictionary set to null, later LoadReference calls skip both the dictionary
            // check and the store.
            _loadedAssemblies = null;
        }

        /// <summary>
        /// Only the in-memory map is emptied. The cache files stay on disk, so the next solution
        /// reloads from them without regenerating.
        /// </summary>
        private void OnSolutionClosed(object sender, SolutionEventArgs e)
        {
            if(_loadedAssemblies != null)
                _loadedAssemblies.Clear();
        }
    }
}
