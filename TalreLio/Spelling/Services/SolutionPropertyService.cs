/*
 * Keeps per-solution settings for a spell checker and a help-file generator in one XML file stored
 * beside the solution, or in its hidden .vs subfolder. When a solution opens, the service clears
 * its lists, reads the file into sorted lookups and dictionaries, writes it straight back, and
 * starts a FileSystemWatcher so that edits made outside the service reload everything. Each public
 * setter and each add or remove of an ignored item rewrites the whole file through SaveProperties
 * and then raises SettingsChanged. The _isSaving flag, the _lastWriteRead and _lastTimeStamp
 * times, and a 4-second window stop the service's own writes from being reloaded as outside edits.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using App;
using TalreLio.CodeObjectModel;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;
using TalreLio.Spelling.State;

namespace TalreLio.Spelling.Services
{
    /// <summary>
    /// Registered as a service; the constructor subscribes to the project service, so the instance
    /// follows solution open and close events for as long as it lives.
    /// </summary>
    public class SolutionPropertyService : AbstractService, ISolutionPropertyService
    {
        /// <summary>
        /// Appended to the full solution file name, so the settings file name keeps the solution's
        /// own extension before this suffix.
        /// </summary>
        private const string ExtSuffix = ".GhostDoc.xml";
        /// <summary>
        /// Raised at the end of every save that is not suppressed, including one whose write failed
        /// and was only logged.
        /// </summary>
        internal event EmptyHandler SettingsChanged;
        /// <summary>
        /// While true, the private SaveProperties writes nothing and raises no event; the public
        /// SaveProperties() resets it to false before saving.
        /// </summary>
        private bool _suppressItemChangeEvent;
        private HelpConfigurations _helpConfigurations;
        private IgnoreFilePatterns _ignoreFilePatterns;
        private FileSystemWatcher _watcher;
        /// <summary>
        /// Set while a watcher-triggered reload runs, so a second change event arriving during that
        /// reload is dropped.
        /// </summary>
        private bool _handleingChange;
        /// <summary>
        /// True only while WriteToFile is writing; HandleSettingsFileChange returns at once while
        /// it is set.
        /// </summary>
        private bool _isSaving;
        /// <summary>
        /// Time of the last save or accepted change event. Any change event within 4 seconds of it
        /// is ignored.
        /// </summary>
        private DateTime _lastWriteRead = DateTime.Now;
        /// <summary>
        /// Last write time of the settings file that this service knows about. A change event
        /// reloads the file only when the file's write time is later than this.
        /// </summary>
        private DateTime _lastTimeStamp = DateTime.Now;
        /// <summary>
        /// Each SortedList is keyed by the entry itself and used as a sorted set. WriteToFile emits
        /// entries in key order, and a repeated key makes Add throw.
        /// </summary>
        private SortedList<IgnoreExtension, IgnoreExtension> _lookupIgnoredExtensions = new SortedList<IgnoreExtension, IgnoreExtension>();
        /// <summary>
        /// Filled from _defaultExtensions in the constructor. It is not cleared when a solution
        /// opens, so these extensions stay included for every solution.
        /// </summary>
        private SortedList<IgnoreEntry, IgnoreEntry> _lookupSupportedDefaultExtensions = new SortedList<IgnoreEntry, IgnoreEntry>();
        /// <summary>
        /// Extensions the user added, read from IncludeExtensions and cleared on each solution
        /// open.
        /// </summary>
        private SortedList<IgnoreEntry, IgnoreEntry> _lookupSupportedUserExtensions = new SortedList<IgnoreEntry, IgnoreEntry>();
        private SortedList<IgnoreFile, IgnoreFile> _lookupIgnoredFiles = new SortedList<IgnoreFile, IgnoreFile>();
        /// <summary>
        /// Free-form string properties keyed by name. They are filled by SetProperty and by the
        /// legacy HelpFile elements mapped through _updateMap.
        /// </summary>
        private Dictionary<string, string> _solutionSpecificProperties = new Dictionary<string, string>();
        /// <summary>
        /// Named properties carrying a value, a description and a type. Each one is written as its
        /// own XML element named by its key.
        /// </summary>
        private Dictionary<string, GeneralProperty> _generalProperties = new Dictionary<string, GeneralProperty>();

        /// <summary>
        /// Each pair maps an element name under a legacy HelpFile node to the key it is stored
        /// under, e.g. HelpFile/OutputPath becomes HelpFileOutputPath.
        /// </summary>
        private static readonly string[][] _updateMap = new string[][]
		{
			new string[] { "OutputPath", "HelpFileOutputPath" }, 
			new string[] { "SelectedProjects", "HelpFileSelectedProjects" }, 
			new string[] { "HtmlHelp1", "HelpFileFormatHtmlHelp1" }, 
			new string[] { "MSHelp2", "HelpFileFormatMSHelp2" }, 
			new string[] { "VSIntelliSenseFile", "HelpFileFormatVSIntelliSenseFile" },
			new string[] { "MSHelpViewer", "HelpFileFormatMSHelpViewer" },
			new string[] { "Website", "HelpFileFormatWebSite" }, 
			new string[] { "DocumentPublics", "HelpFileDocumentPublics" }, 
			new string[] { "DocumentInternals", "HelpFileDocumentInternals" }, 
			new string[] { "DocumentProtected", "HelpFileDocumentProtected" }, 
			new string[] { "DocumentPrivates", "HelpFileDocumentPrivates" }, 
			new string[] { "TagsEnabled", "HelpFileTagsEnabled" }, 
			new string[] { "TagList", "HelpFileTagList" }, 
			new string[] { "HeaderText", "HelpFileHeaderText" }, 
			new string[] { "FooterHtml", "HelpFileFooterText" }
		};
        /// <summary>
        /// Extensions that IsIncludedExtension accepts whatever the solution file says.
        /// </summary>
        private static readonly string[] _defaultExtensions = new string[]
		{
			".cs", 
			".vb", 
			".resx", 
			".settings", 
			".xsd", 
			".wsdl", 
			".jsl", 
			".c", 
			".cpp", 
			".cxx", 
			".cc", 
			".h", 
			".hpp", 
			".hxx", 
			".hh", 
			".inl", 
			".rc", 
			".asm", 
			".inc", 
			".htm", 
			".html", 
			".xml", 
			".css", 
			".disco", 
			".aspx", 
			".asmx", 
			".asax", 
			".ashx", 
			".config", 
			".master", 
			".sitemap", 
			".asp", 
			".atp", 
			".mvc", 
			".htc", 
			".hta", 
			".xaml", 
			".xomp", 
			"aml", 
			"maml",
			".js",
			".wsf",
			".vbs",
			".xsl",
			".xslt",
			".dtd",
			".sql",
			".txt",
			".cshtml",
			".vbhtml",
            ".md"
		};

        /// <summary>
        /// The order matters: if a solution is already open, its settings are loaded before the
        /// events are hooked. After that, the default extensions are added, which OnSolutionOpened
        /// leaves untouched.
        /// </summary>
        public SolutionPropertyService()
        {
            IProjectService projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
            if (projectService != null)
            {
                if (projectService.CurrentOpenSolution != null)
                {
                    // Loads the current solution at once, because its SolutionOpened event has
                    // already fired before this instance existed.
                    OnSolutionOpened(this, new SolutionEventArgs(projectService.CurrentOpenSolution));
                }

                projectService.SolutionOpened += this.OnSolutionOpened;
                projectService.SolutionClosed += this.OnSolutionClosed;
            }

            string[] defaultExtensions = _defaultExtensions;
            for (int i = 0; i < defaultExtensions.Length; i++)
            {
                string name = defaultExtensions[i];
                this.AddSupportedDefaultExtension(new IgnoreEntry(name));
            }
        }

        /// <summary>
        /// Setting this to true batches changes, because saves are skipped until SaveProperties()
        /// is called.
        /// </summary>
        public bool SuppressItemChangeEvent
        {
            get { return _suppressItemChangeEvent; }
            set { _suppressItemChangeEvent = value; }
        }

        public IEnumerable<IgnoreExtension> IgnoredExtensionItems
        {
            get
            {
                // The lock only covers fetching the Keys view. The caller enumerates that view
                // after the lock has been released.
                lock (this)
                {
                    return _lookupIgnoredExtensions.Keys;
                }
            }
        }

        public IEnumerable<IgnoreFile> IgnoredFileItems
        {
            get
            {
                lock (this)
                {
                    return _lookupIgnoredFiles.Keys;
                }
            }
        }

        /// <summary>
        /// Read without taking the lock.
        /// </summary>
        public int IgnoredExtensionCount { get { return _lookupIgnoredExtensions.Count; } }
        public int IgnoredFileCount { get { return _lookupIgnoredFiles.Count; } }

        public HelpConfigurations HelpConfigurations
        {
            get { return _helpConfigurations; }
            set { _helpConfigurations = value; }
        }

        /// <summary>
        /// Saves only when the extension was not already present; adding a duplicate changes
        /// nothing and writes nothing.
        /// </summary>
        internal void AddIgnoredItem(IgnoreExtension ipExtension)
        {
            lock (this)
            {
                if (!_lookupIgnoredExtensions.ContainsKey(ipExtension))
                {
                    _lookupIgnoredExtensions.Add(ipExtension, ipExtension);

                    SaveProperties(true);
                }
            }
        }

        /// <summary>
        /// Same rule as the extension overload: the file is saved only when the entry is new.
        /// </summary>
        internal void AddIgnoredItem(IgnoreFile ipFile)
        {
            lock (this)
            {
                if (!_lookupIgnoredFiles.ContainsKey(ipFile))
                {
                    _lookupIgnoredFiles.Add(ipFile, ipFile);

                    SaveProperties(true);
                }
            }
        }

        /// <summary>
        /// A null argument returns false instead of reaching ContainsKey, which would throw on a
        /// null key.
        /// </summary>
        internal bool IsIgnored(IgnoreExtension ipExtension)
        {
            lock (this)
            {
                if (ipExtension == null) return false;
                return _lookupIgnoredExtensions.ContainsKey(ipExtension);
            }
        }

        /// <summary>
        /// True when the extension is in either the built-in default set or the user's include set.
        /// </summary>
        internal bool IsIncludedExtension(IgnoreEntry ipExtension)
        {
            lock (this)
            {
                if (ipExtension == null) return false;
                return (_lookupSupportedDefaultExtensions.ContainsKey(ipExtension) || _lookupSupportedUserExtensions.ContainsKey(ipExtension));
            }
        }

        internal bool IsIgnored(IgnoreFile ipFile)
        {
            lock (this)
            {
                if (ipFile == null) return false;
                return _lookupIgnoredFiles.ContainsKey(ipFile);
            }
        }

        /// <summary>
        /// Saves even when Remove found nothing, so removing a missing entry still rewrites the
        /// file and raises SettingsChanged.
        /// </summary>
        internal void RemoveIgnoredItem(IgnoreExtension extension)
        {
            lock (this)
            {
                bool removed = _lookupIgnoredExtensions.Remove(extension);
                SaveProperties(true);
            }
        }

        internal void RemoveIgnoredItem(IgnoreFile file)
        {
            lock (this)
            {
                bool removed = _lookupIgnoredFiles.Remove(file);
                SaveProperties(true);
            }
        }

        /// <summary>
        /// Reads a Boolean setting. Help-format, scope and syntax-language keys come from the
        /// active help configuration; any other key is parsed from its string value.
        /// </summary>
        public bool GetProperty(string key, bool defaultValue)
        {
            bool val = false;

            // Help configurations exist only after a solution file has been read, so calling this
            // before any solution has opened throws.
            if (_helpConfigurations == null)
                throw new ArgumentNullException("_helpConfigurations");

            switch (key)
            {
                case "HelpFileFormatHtmlHelp1":
                    // Each case indexes the configuration collection by the ActiveConfiguration
                    // name, so switching the active configuration changes what these keys return.
                    return _helpConfigurations._helpConfigurations[_helpConfigurations.ActiveConfiguration].HtmlFormats.HtmlHelp;
                case "HelpFileFormatMSHelp2":
                    return _helpConfigurations._helpConfigurations[_helpConfigurations.ActiveConfiguration].HtmlFormats.MSHelp2;
                case "HelpFileFormatVSIntelliSenseFile":
                    return _helpConfigurations._helpConfigurations[_helpConfigurations.ActiveConfiguration].HtmlFormats.VSIntelliSenseFile;
                case "HelpFileFormatMSHelpViewer":
                    return _helpConfigurations._helpConfigurations[_helpConfigurations.ActiveConfiguration].HtmlFormats.MSHelpViewer;
                case "HelpFileFormatWebSite":
                    return _helpConfigurations._helpConfigurations[_helpConfigurations.ActiveConfiguration].HtmlFormats.Website;
                case "HelpFileDocumentPublics":
                    return _helpConfigurations._helpConfigurations[_helpConfigurations.ActiveConfiguration].IncludeScopes.Public;
                case "HelpFileDocumentInternals":
                    return _helpConfigurations._helpConfigurations[_helpConfigurations.ActiveConfiguration].IncludeScopes.Internal;
                case "HelpFileDocumentProtected":
                    return _helpConfigurations._helpConfigurations[_helpConfigurations.ActiveConfiguration].IncludeScopes.Protected;
                case "HelpFileDocumentPrivates":
                    return _helpConfigurations._helpConfigurations[_helpConfigurations.ActiveConfiguration].IncludeScopes.Private;
                case "HelpFileTagsEnabled":
                    return _helpConfigurations._helpConfigurations[_helpConfigurations.ActiveConfiguration].IncludeScopes.EnableTags;
                case "HelpFileSyntaxLanguageCSharp":
                    return _helpConfigurations._helpConfigurations[_helpConfigurations.ActiveConfiguration].SyntaxLanguages.CSharp;
                case "HelpFileSyntaxLanguageVBNET":
                    return _helpConfigurations._helpConfigurations[_helpConfigurations.ActiveConfiguration].SyntaxLanguages.VBNET;
                case "HelpFileSyntaxLanguageCPlusPlus":
                    return _helpConfigurations._helpConfigurations[_helpConfigurations.ActiveConfiguration].SyntaxLanguages.CPlusPlus;
            }

            // Falls through to the string overload with the default's text ("True" or "False").
            // For example, with key X stored as "true" and CanGetBool accepting it, true is
            // returned; text it rejects yields defaultValue.
            string val2 = GetProperty(key, defaultValue.ToString());
            if (val2 != null)
            {
                if (StringHelper.CanGetBool(val2, out val))
                {
                    return val;
                }
            }

            return defaultValue;
        }

        /// <summary>
        /// Returns new GeneralProperty objects built from the stored fields, so the caller receives
        /// separate instances rather than the stored ones.
        /// </summary>
        public GeneralProperty[] GetGeneralProperties()
        {
            List<GeneralProperty> list = new List<GeneralProperty>();
            if (_generalProperties != null)
            {
                foreach (string key in (_generalProperties.Keys))
                {
                    list.Add(new GeneralProperty(key, _generalProperties[key].Value, _generalProperties[key].Description, _generalProperties[key].Type));
                }
            }
            return list.ToArray();
        }

        /// <summary>
        /// A null array is ignored. Otherwise a fresh dictionary replaces the stored one and the
        /// file is saved.
        /// </summary>
        public void SetGeneralProperties(GeneralProperty[] properties)
        {
            if (properties != null)
            {
                Dictionary<string, GeneralProperty> dict = new Dictionary<string, GeneralProperty>();
                foreach (GeneralProperty prop in properties)
                {
                    // A repeated Name makes Dictionary.Add throw before _generalProperties is
                    // replaced, so the previous set stays in place and nothing is saved.
                    dict.Add(prop.Name, new GeneralProperty(prop.Name, prop.Value, prop.Description, prop.Type));
                }
                _generalProperties = dict;
                // This is the public SaveProperties(), which clears the suppression flag, so this
                // write always happens.
                SaveProperties();
            }
        }

        /// <summary>
        /// Missing keys and values that StringHelper.CanGetBool rejects both yield defaultValue.
        /// </summary>
        public bool GetGeneralProperty(string key, bool defaultValue)
        {
            bool val = false;

            if (_generalProperties.ContainsKey(key))
            {
                if (StringHelper.CanGetBool(_generalProperties[key].Value, out val))
                {
                    return val;
                }
            }

            return defaultValue;
        }

        /// <summary>
        /// Returns the stored string value typed as object; false means the key is absent and value
        /// stays null.
        /// </summary>
        public bool TryGetGeneralProperty(string key, out object value)
        {
            value = null;

            if (_generalProperties.ContainsKey(key))
            {
                value = _generalProperties[key].Value;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Like TryGetGeneralProperty, but also hands out the stored GeneralProperty itself rather
        /// than a copy.
        /// </summary>
        public bool TryGetGeneralPropertyAndObject(string key, out object value, out GeneralProperty genProperty)
        {
            value = null;
            genProperty = null;

            if (_generalProperties.ContainsKey(key))
            {
                value = _generalProperties[key].Value;
                genProperty = _generalProperties[key];
                return true;
            }

            return false;
        }

        /// <summary>
        /// ExcludeFilePatterns is built from the pattern object. Four help keys come from the
        /// active configuration, and every other key comes from _solutionSpecificProperties.
        /// </summary>
        public string GetProperty(string key, string defaultValue)
        {
            if (key == "ExcludeFilePatterns")
            {
                if (_ignoreFilePatterns == null)
                {
                    return defaultValue;
                }

                return _ignoreFilePatterns.ToString();
            }
            else
            {
                // Before a file has been read, every key other than ExcludeFilePatterns returns
                // defaultValue, even if _solutionSpecificProperties already holds it.
                if (_helpConfigurations == null)
                {
                    return defaultValue;
                }

                switch (key)
                {
                    case "HelpFileTagList":
                        return _helpConfigurations._helpConfigurations[_helpConfigurations.ActiveConfiguration].IncludeScopes.TagList;
                    case "HelpFileHeaderText":
                        return _helpConfigurations._helpConfigurations[_helpConfigurations.ActiveConfiguration].HeaderText;
                    case "HelpFileFooterText":
                        return _helpConfigurations._helpConfigurations[_helpConfigurations.ActiveConfiguration].FooterText;
                    case "HelpFileName":
                        return _helpConfigurations._helpConfigurations[_helpConfigurations.ActiveConfiguration].HelpFileName;
                }
            }
            // Keys not matched by the switch, such as HelpFileOutputPath loaded through
            // _updateMap, are looked up here.
            if (_solutionSpecificProperties.ContainsKey(key))
            {
                return _solutionSpecificProperties[key];
            }
            return defaultValue;
        }

        /// <summary>
        /// Inserts or replaces the stored object by reference and does not save. The change reaches
        /// disk only with the next save.
        /// </summary>
        public void SetGeneralProperty(string key, GeneralProperty property)
        {
            if (!_generalProperties.ContainsKey(key))
            {
                _generalProperties.Add(key, property);
            }
            else
            {
                _generalProperties[key] = property;
            }
        }

        /// <summary>
        /// ExcludeFilePatterns is parsed into the pattern object, creating it first if needed; any
        /// other key is inserted or overwritten as plain text.
        /// </summary>
        public void SetProperty(string key, string value)
        {
            if (key == "ExcludeFilePatterns")
            {
                if (_ignoreFilePatterns == null)
                {
                    _ignoreFilePatterns = new IgnoreFilePatterns();
                }

                _ignoreFilePatterns.UpdatePatterns(value);
            }
            else if (_solutionSpecificProperties.ContainsKey(key))
            {
                _solutionSpecificProperties[key] = value;
            }
            else
            {
                _solutionSpecificProperties.Add(key, value);
            }

            // Writes the whole file unless saves are suppressed.
            SaveProperties(false);
        }

        /// <summary>
        /// Clears the suppression flag for good, so it ends any batch begun through
        /// SuppressItemChangeEvent.
        /// </summary>
        public void SaveProperties()
        {
            _suppressItemChangeEvent = false;
            SaveProperties(false);
        }

        /// <summary>
        /// Replaces the ignored-file set without saving; a repeated path is kept once.
        /// </summary>
        public void SetIgnoredFiles(string[] files)
        {
            // Cleared outside the lock, unlike the adds below.
            _lookupIgnoredFiles.Clear();

            if (files != null)
            {
                foreach (string file in files)
                {
                    IgnoreFile ignoreFile = new IgnoreFile(file);
                    lock (this)
                    {
                        if (!_lookupIgnoredFiles.ContainsKey(ignoreFile))
                        {
                            _lookupIgnoredFiles.Add(ignoreFile, ignoreFile);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Replaces the ignored-extension set without saving, skipping repeats through
        /// AddIgnoredExtensionWithoutSave.
        /// </summary>
        public void SetIgnoredExtensions(string[] extensions)
        {
            _lookupIgnoredExtensions.Clear();

            if (extensions != null)
            {
                foreach (string extension in extensions)
                {
                    IgnoreExtension ignoreExtension = new IgnoreExtension(extension);
                    this.AddIgnoredExtensionWithoutSave(ignoreExtension);
                }
            }
        }

        /// <summary>
        /// Checks the _suppressItemChangeEvent field. Write errors are logged rather than thrown,
        /// and SettingsChanged still fires afterwards.
        /// </summary>
        private void SaveProperties(bool suppressItemChangeEvent)
        {
            if (!_suppressItemChangeEvent)
            {
                try
                {
                    IProjectService projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
                    // With no open solution nothing is written, but the event below is still
                    // raised.
                    if (projectService.CurrentOpenSolution != null)
                    {
                        FileInfo settingsFile = new FileInfo(this.GetSolutionSettingsFile(projectService.CurrentOpenSolution.Location, false));
                        WriteToFile(settingsFile);
                    }
                }
                catch (Exception ex)
                {
                    ((IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService)))
                        .LogExceptionHandler(ex);
                }

                // Raised after the try/catch, so listeners are notified even when writing failed.
                if (SettingsChanged != null)
                {
                    SettingsChanged();
                }
            }
        }

        /// <summary>
        /// Also serves as the reload path for watcher events. It clears all per-solution state
        /// except the default extensions, then reads the file again.
        /// </summary>
        private void OnSolutionOpened(object sender, SolutionEventArgs e)
        {
            _lookupIgnoredExtensions.Clear();
            _lookupSupportedUserExtensions.Clear();
            _lookupIgnoredFiles.Clear();
            _solutionSpecificProperties.Clear();
            _generalProperties.Clear();

            try
            {
                // Passing true stops the hidden .vs folder from being created just to read. The
                // watched path is the one returned here.
                string strSettingsFile = this.GetSolutionSettingsFile(e.Solution.Location, true);
                FileInfo settingsFile = new FileInfo(strSettingsFile);

                this.ReadFromFile(settingsFile);

                // The watcher is created only once; OnSolutionClosed disposes it and sets it to
                // null, so the next open builds a new one for the new path.
                if (_watcher == null)
                {
                    _watcher = new FileSystemWatcher(Path.GetDirectoryName(strSettingsFile), Path.GetFileName(strSettingsFile));
                    _watcher.NotifyFilter = NotifyFilters.LastWrite;
                    _watcher.Changed += HandleSettingsFileChange;
                    _watcher.EnableRaisingEvents = true;
                }
            }
            catch (Exception ex)
            {
                ((IHandledExceptionService)ServiceManager.Services.GetService
                    (typeof(IHandledExceptionService))).LogExceptionHandler(ex);
            }
        }

        /// <summary>
        /// Stops watching but leaves the loaded settings in memory until the next open. Any error
        /// is swallowed.
        /// </summary>
        private void OnSolutionClosed(object sender, SolutionEventArgs e)
        {
            try
            {
                if (_watcher != null)
                {
                    // Resets the 4-second window so that a change event already queued is
                    // discarded.
                    _lastWriteRead = DateTime.Now;
                    _watcher.EnableRaisingEvents = (false);
                    _watcher.Changed -= new FileSystemEventHandler(HandleSettingsFileChange);
                    _watcher.Dispose();
                    _watcher = null;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Runs on a watcher thread. Each check below drops events that do not represent a real
        /// outside edit.
        /// </summary>
        private void HandleSettingsFileChange(object sender, FileSystemEventArgs e)
        {
            if (_isSaving)
            {
                return;
            }

            // NotifyFilter is LastWrite only, but this still drops any other change type.
            if (e.ChangeType != WatcherChangeTypes.Changed)
            {
                return;
            }

            // Example: a save at time T sets _lastWriteRead, so an event at T + 2.5 s is ignored,
            // while one at T + 5 s passes this check.
            TimeSpan diff = DateTime.Now - _lastWriteRead;
            if (diff.TotalMilliseconds < 1000 * 4)
            {
                return;
            }

            // Updated before the re-entry check, so every event that gets this far restarts the
            // 4-second window.
            _lastWriteRead = DateTime.Now;

            if (_handleingChange)
            {
                return;
            }

            // Only a write time later than the last one recorded by a save or reload triggers a
            // reload. After a save, WriteToFile has already stored the file's new time.
            DateTime writeTime = File.GetLastWriteTime(e.FullPath);
            if (writeTime > _lastTimeStamp)
            {
                _lastTimeStamp = writeTime;
                _handleingChange = true;

                try
                {
                    UnhandledExceptionManager.LogHandler("SolutionPropertyService.HandleSettingsFileChange reload file: " + e.FullPath);

                    //wait for filerights to be released
                    System.Threading.Thread.Sleep(200);

                    IProjectService projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
                    if (projectService != null)
                    {
                        if (projectService.CurrentOpenSolution != null)
                        {
                            // Re-reads through the open handler, which ends with a save; that save
                            // sets _isSaving and updates both times, so it does not trigger
                            // another reload.
                            this.OnSolutionOpened(this, new SolutionEventArgs(projectService.CurrentOpenSolution));
                        }
                    }
                }
                catch (Exception ex)
                {
                    UnhandledExceptionManager.LogExceptionHandler("SolutionPropertyService.HandleSettingsFileChange: ", ex);
                }

                // Reset after the try/catch, so a failed reload does not block later ones.
                _handleingChange = false;
            }
        }

        /// <summary>
        /// Used by SetIgnoredExtensions, so that filling the set from a list does not write the
        /// file once per item.
        /// </summary>
        private void AddIgnoredExtensionWithoutSave(IgnoreExtension ipExtension)
        {
            lock (this)
            {
                if (!_lookupIgnoredExtensions.ContainsKey(ipExtension))
                {
                    _lookupIgnoredExtensions.Add(ipExtension, ipExtension);
                }
            }
        }

        /// <summary>
        /// Called only from the constructor for each entry of _defaultExtensions.
        /// </summary>
        private void AddSupportedDefaultExtension(IgnoreEntry ipExtension)
        {
            lock (this)
            {
                if (!_lookupSupportedDefaultExtensions.ContainsKey(ipExtension))
                {
                    _lookupSupportedDefaultExtensions.Add(ipExtension, ipExtension);
                }
            }
        }

        /// <summary>
        /// The whole read runs under the lock. It resets the lists, the help configurations and the
        /// patterns, parses the XML if the file exists, fills in defaults, and then saves.
        /// </summary>
        private void ReadFromFile(FileInfo settingsFile)
        {
            lock (this)
            {
                _lookupIgnoredExtensions.Clear();
                _lookupIgnoredFiles.Clear();
                _helpConfigurations = null;
                _ignoreFilePatterns = null;

                // A missing file skips parsing, and the defaults below apply.
                if (settingsFile.Exists)
                {
                    UnhandledExceptionManager.LogHandler("SolutionPropertyService->Read settings from file \"" + settingsFile.FullName + "\"");

                    string xml = null;

                    // The file is opened with FileShare.Read, so an open that another process
                    // holds for writing makes this throw. The exception is not caught in this
                    // method; it propagates to OnSolutionOpened, which logs it.
                    using (FileStream stream = File.Open(settingsFile.FullName, FileMode.Open, FileAccess.Read, FileShare.Read))
                    {
                        using (StreamReader reader = new StreamReader(stream))
                        {
                            xml = reader.ReadToEnd();
                        }
                    }

                    if (xml != null)
                    {
                        try
                        {
                            XmlDocument doc = new XmlDocument();
                            // With no resolver, the parser does not fetch external DTDs or
                            // entities named in the file.
                            doc.XmlResolver = null;
                            doc.LoadXml(xml);

                            //ignore file extensions
                            XmlNode node = doc.DocumentElement;
                            if (node != null)
                            {
                                UnhandledExceptionManager.LogHandler("SolutionPropertyService->Reading //IgnoreExtensions/IgnoreExtension");
                                // A path starting with // matches these elements anywhere in the
                                // document, not only under SpellChecker.
                                XmlNodeList ignoreExtensions = node.SelectNodes("//IgnoreExtensions/IgnoreExtension");
                                if (ignoreExtensions != null)
                                {
                                    foreach (XmlNode extensionNode in ignoreExtensions)
                                    {
                                        IgnoreExtension ignoreExtension = new IgnoreExtension
                                            (((XmlElement)extensionNode).InnerText);
                                        // A repeated entry makes Add throw. The catch below logs
                                        // it and skips the remaining sections; the null checks
                                        // after the catch then supply default help configurations
                                        // and patterns.
                                        _lookupIgnoredExtensions.Add(ignoreExtension, ignoreExtension);
                                    }
                                }

                                UnhandledExceptionManager.LogHandler("SolutionPropertyService->Reading //IncludeExtensions/IncludeExtension");
                                XmlNodeList includeExtensions = node.SelectNodes("//IncludeExtensions/IncludeExtension");
                                if (includeExtensions != null)
                                {
                                    foreach (XmlNode extensionNode in includeExtensions)
                                    {
                                        IgnoreEntry includeExtension = new IgnoreEntry
                                            (((XmlElement)extensionNode).InnerText);
                                        _lookupSupportedUserExtensions.Add(includeExtension, includeExtension);
                                    }
                                }

                                //ignored file names
                                UnhandledExceptionManager.LogHandler("SolutionPropertyService->Reading //IgnoreFiles/IgnoreFile");
                                XmlNodeList ignoreFiles = node.SelectNodes("//IgnoreFiles/IgnoreFile");
                                if (ignoreFiles != null)
                                {
                                    foreach (XmlNode fileNode in ignoreFiles)
                                    {
                                        IgnoreFile ignoreFile = new IgnoreFile(((XmlElement)fileNode).InnerText);
                                        _lookupIgnoredFiles.Add(ignoreFile, ignoreFile);
                                    }
                                }

                                UnhandledExceptionManager.LogHandler("SolutionPropertyService->Reading solution properties");
                                // Copies legacy HelpFile/<name> values into
                                // _solutionSpecificProperties under the mapped key, trimming
                                // whitespace.
                                foreach (string[] map in _updateMap)
                                {
                                    XmlNode propertyNode = node.SelectSingleNode("//HelpFile/" + map[0]);
                                    if (propertyNode != null)
                                    {
                                        if (!_solutionSpecificProperties.ContainsKey(propertyNode.Name))
                                        {
                                            _solutionSpecificProperties.Add(map[1], propertyNode.InnerText.Trim());
                                        }
                                    }
                                }

                                //help configurations
                                UnhandledExceptionManager.LogHandler("SolutionPropertyService->Reading //HelpConfigurations");
                                XmlNode helpConfigurationsNode = node.SelectSingleNode("//HelpConfigurations");
                                if (helpConfigurationsNode != null)
                                {
                                    // A HelpConfigurations node wins. Without one, defaults are
                                    // built from the legacy HelpFile values collected just above,
                                    // so this order of steps is required.
                                    _helpConfigurations = HelpConfigurations.Read(helpConfigurationsNode);
                                }
                                else
                                {
                                    _helpConfigurations = HelpConfigurations.CreateDefault(_solutionSpecificProperties);
                                }

                                UnhandledExceptionManager.LogHandler("SolutionPropertyService->Reading //IgnoreFilePatterns");
                                XmlNode ignoreFilePatternsNode = node.SelectSingleNode("//IgnoreFilePatterns");
                                if (ignoreFilePatternsNode != null)
                                {
                                    _ignoreFilePatterns = IgnoreFilePatterns.Read(ignoreFilePatternsNode);
                                }
                                else
                                {
                                    _ignoreFilePatterns = IgnoreFilePatterns.CreateDefault();
                                }

                                UnhandledExceptionManager.LogHandler("SolutionPropertyService->Reading //GeneralProperties");
                                XmlNode generalPropertiesNode = node.SelectSingleNode("//GeneralProperties");
                                if (generalPropertiesNode != null)
                                {
                                    // Each child element becomes a property named after the
                                    // element. If a name repeats, the first occurrence is kept and
                                    // later ones are skipped.
                                    foreach (XmlNode generalPropertyNode in generalPropertiesNode.ChildNodes)
                                    {
                                        if (!_generalProperties.ContainsKey(generalPropertyNode.Name))
                                        {
                                            string description = generalPropertyNode.Attributes["description"] != null ? StringHelper.UnescapeXml(generalPropertyNode.Attributes["description"].Value) : string.Empty;
                                            string type = generalPropertyNode.Attributes["type"] != null ? generalPropertyNode.Attributes["type"].Value : string.Empty;
                                            _generalProperties.Add(generalPropertyNode.Name, new GeneralProperty(generalPropertyNode.Name, generalPropertyNode.InnerText, description, type));
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            ((IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService))).LogExceptionHandler(ex);
                        }
                    }
                }

                // Covers a missing file and a parse that failed before these fields were set, so
                // neither field is null after a read.
                if (_helpConfigurations == null)
                {
                    _helpConfigurations = HelpConfigurations.CreateDefault();
                }

                if (_ignoreFilePatterns == null)
                {
                    _ignoreFilePatterns = IgnoreFilePatterns.CreateDefault();
                }

                // Writes the file back in the current layout, for example turning legacy HelpFile
                // values into a HelpConfigurations section.
                SaveProperties(true);
            }
        }


        /// <summary>
        /// True only when nothing differs from a fresh solution. WriteToFile relies on this to
        /// avoid creating a file for a solution that has no custom settings.
        /// </summary>
        public bool IsDefault()
        {
            if (_ignoreFilePatterns == null || !_ignoreFilePatterns.IsDefault())
            {
                UnhandledExceptionManager.LogHandler("IsDefault:false->_ignoreFilePatterns:");
                return false;
            }
            if (_lookupSupportedUserExtensions == null || _lookupSupportedUserExtensions.Count > 0)
            {
                UnhandledExceptionManager.LogHandler("IsDefault:false->_lookupSupportedUserExtensions");
                return false;
            }
            if (_lookupIgnoredExtensions == null || _lookupIgnoredExtensions.Count > 0)
            {
                UnhandledExceptionManager.LogHandler("IsDefault:false->_lookupIgnoredExtensions");
                return false;
            }
            if (_lookupIgnoredFiles == null || _lookupIgnoredFiles.Count > 0)
            {
                UnhandledExceptionManager.LogHandler("IsDefault:false->_lookupIgnoredFiles");
                return false;
            }

            if (_helpConfigurations == null || !_helpConfigurations.IsDefault())
            {
                UnhandledExceptionManager.LogHandler("IsDefault:false->_helpConfigurations");
                return false;
            }

            // No properties counts as default. A single property counts as default only when it is
            // SearchInheritedCommentsOnlyWithinProject with the value "False" in any letter case,
            // e.g. "false".
            if (_generalProperties == null)
            {
                UnhandledExceptionManager.LogHandler("IsDefault:false->_generalProperties == null");
                return false;
            }
            else if (_generalProperties.Count == 0)
            {
                return true;
            }
            else if (_generalProperties.Count == 1)
            {
                if (_generalProperties.ContainsKey("SearchInheritedCommentsOnlyWithinProject") && string.Compare(_generalProperties["SearchInheritedCommentsOnlyWithinProject"].Value, "False", StringComparison.CurrentCultureIgnoreCase) == 0)
                {
                    return true;
                }
            }

            UnhandledExceptionManager.LogHandler("IsDefault:false->_generalProperties");
            return false;
        }

        /// <summary>
        /// Rewrites the whole file from memory. It turns off the watcher and sets _isSaving around
        /// the write, then records the new write time so that the change does not come back as a
        /// reload.
        /// </summary>
        private void WriteToFile(FileInfo writeToFile)
        {
            UnhandledExceptionManager.LogHandler("SolutionPropertyService.Write start...");
            // Default settings with no existing file write nothing. If the file exists, it is
            // still rewritten, so returning to the defaults updates the file rather than leaving
            // old values in it.
            if (IsDefault())
            {
                UnhandledExceptionManager.LogHandler("SolutionPropertyService.Write -> IsDefault");

                if (!writeToFile.Exists) 
                {
                    UnhandledExceptionManager.LogHandler("SolutionPropertyService.Write -> IsDefault -> !writeToFile.Exists");
                    return; }
            }

            // Covers the case where the resolved path is inside a .vs folder that does not exist
            // yet.
            if (!writeToFile.Directory.Exists)
            {
                writeToFile.Directory.Create();
            }

            if (writeToFile.Exists)
            {
                // Clears the read-only attribute so the open for writing below does not fail on a
                // read-only file.
                writeToFile.IsReadOnly = (false);
            }

            UnhandledExceptionManager.LogHandler(
                "SolutionPropertyService->Write settings to file \"" + writeToFile.FullName + "\"");

            // Skipped only when every list and property set is empty and help configurations are
            // null; general properties alone do not trigger a write.
            if (_lookupIgnoredExtensions.Count > 0 || _lookupSupportedUserExtensions.Count > 0 || _lookupIgnoredFiles.Count > 0
                || _solutionSpecificProperties.Count > 0 || _helpConfigurations != null)
            {
                try
                {
                    if (_watcher != null)
                    {
                        _watcher.EnableRaisingEvents = (false);
                    }

                    // Set before the file is opened, so events raised by this write are ignored
                    // even if the watcher reports them.
                    _isSaving = true;
                    _lastWriteRead = DateTime.Now;

                    using (FileStream fileStream = File.Open(writeToFile.FullName, FileMode.OpenOrCreate, 
                        FileAccess.Write, FileShare.Write))
                    {
                        // OpenOrCreate does not truncate, so without this a shorter new content
                        // would leave the tail of the old file after the closing tag.
                        fileStream.SetLength(0L);

                        using (StreamWriter streamWriter = new StreamWriter(fileStream))
                        {
                            streamWriter.WriteLine("<GhostDoc>");
                            if (_ignoreFilePatterns != null)
                            {
                                _ignoreFilePatterns.Save(streamWriter);
                            }

                            // start spell checker
                            streamWriter.WriteLine("  <SpellChecker>");

                            // user extensions
                            streamWriter.WriteLine("    <IncludeExtensions>");
                            if (_lookupSupportedUserExtensions != null)
                            {
                                foreach (IgnoreEntry includeExtension in _lookupSupportedUserExtensions.Keys)
                                {
                                    streamWriter.WriteLine("      <IncludeExtension>" + includeExtension.GetText() + 
                                        "</IncludeExtension>");
                                }
                            }
                            streamWriter.WriteLine("    </IncludeExtensions>");

                            // ignored extensions
                            streamWriter.WriteLine("    <IgnoreExtensions>");
                            if (_lookupIgnoredExtensions != null)
                            {
                                foreach (IgnoreExtension ignoreExtension in _lookupIgnoredExtensions.Keys)
                                {
                                    streamWriter.WriteLine("      <IgnoreExtension>" + ignoreExtension.Extension 
                                        + "</IgnoreExtension>");
                                }
                            }
                            streamWriter.WriteLine("    </IgnoreExtensions>");

                            // ignored files
                            streamWriter.WriteLine("    <IgnoreFiles>");
                            if (_lookupIgnoredFiles != null)
                            {
                                foreach (IgnoreFile ignoreFile in _lookupIgnoredFiles.Keys)
                                {
                                    // File paths are escaped with SecurityElement.Escape, e.g. a&b
                                    // becomes a&amp;b, and InnerText decodes them again on read.
                                    streamWriter.WriteLine("      <IgnoreFile>" + System.Security.SecurityElement.Escape(ignoreFile.RelFilePath) 
                                        + "</IgnoreFile>");
                                }
                            }
                            streamWriter.WriteLine("    </IgnoreFiles>");

                            // end spell checker
                            streamWriter.WriteLine("  </SpellChecker>");

                            if (_helpConfigurations != null)
                            {
                                _helpConfigurations.Save(streamWriter);
                            }

                            // Written at the same level as SpellChecker. On read, each child
                            // element name becomes a property key again.
                            streamWriter.WriteLine("<GeneralProperties>");
                            if (_generalProperties != null)
                            {
                                StringBuilder sb = new StringBuilder();
                                foreach (string key in (_generalProperties.Keys))
                                {
                                    sb.Length = 0;
                                    if (!String.IsNullOrEmpty(_generalProperties[key].Description))
                                        sb.AppendFormat(" description=\"{0}\"", StringHelper.Escape(_generalProperties[key].Description));
                                    if (!String.IsNullOrEmpty(_generalProperties[key].Type))
                                        sb.AppendFormat(" type=\"{0}\"", _generalProperties[key].Type);
                                    // Format slots are name, value and attributes. Example: key
                                    // Foo, value a&b, description d gives <Foo
                                    // description="d">a&amp;b</Foo>.
                                    streamWriter.WriteLine(string.Format("  <{0}{2}>{1}</{0}>", key, System.Security.SecurityElement.Escape(_generalProperties[key].Value), sb.ToString()));
                                }
                            }
                            streamWriter.WriteLine("</GeneralProperties>");

                            streamWriter.WriteLine("</GhostDoc>");
                            streamWriter.Flush();
                        }
                    }

                    // Records the write time this write produced, so a later event carrying this
                    // time is not newer and causes no reload.
                    _lastTimeStamp = File.GetLastWriteTime(writeToFile.FullName);

                    return;
                }
                catch (Exception ex)
                {
                    ((IHandledExceptionService)ServiceManager.Services.GetService
                        (typeof(IHandledExceptionService))).LogExceptionHandler(ex);
                }
                finally
                {
                    // Runs on success as well, since the return above still passes through
                    // finally, so the watcher is always re-enabled after an attempted write.
                    _isSaving = false;

                    if (_watcher != null)
                    {
                        _watcher.EnableRaisingEvents = true;
                    }
                }
            }
        }

        /// <summary>
        /// Builds the settings path from the solution's file name plus ExtSuffix. When the option
        /// is set it also moves an existing file between the solution folder and the hidden .vs
        /// folder; alternate true skips creating that folder.
        /// </summary>
        private string GetSolutionSettingsFile(string solutionFile, bool alternate)
        {
            string tmpfile = Path.GetFileName(solutionFile) + ExtSuffix;
            string directoryName = Path.GetDirectoryName(solutionFile);

            string settingsFile;

            try
            {
                // When any of the three version checks fails, the .vs handling is skipped and the
                // file stays beside the solution.
                if (StringHelper.CanGetVersion(Constants.Version, "10.0") && StringHelper.CanGetVersion(Constants.Version, "11.0") && StringHelper.CanGetVersion(Constants.Version, "12.0"))
                {
                    string hiddenFolder = Path.Combine(directoryName, ".vs");

                    // With KeepSolutionPropertiesVSFolder on, the file lives in the .vs folder. A
                    // file still beside the solution is moved there by copying it and then
                    // deleting the original.
                    if (((IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService))).GetProperty("KeepSolutionPropertiesVSFolder", false))
                    {
                        // The folder is created and marked hidden only for writes; reads pass
                        // alternate true and do not create it.
                        if (!alternate)
                        {
                            if (!Directory.Exists(hiddenFolder))
                            {
                                DirectoryInfo folderInfo = Directory.CreateDirectory(hiddenFolder);
                                if ((folderInfo.Attributes & FileAttributes.Hidden) != FileAttributes.Hidden)
                                    folderInfo.Attributes = folderInfo.Attributes | FileAttributes.Hidden;
                                    
                            }
                        }

                        // Moves the file only when .vs has no copy yet, so an existing file in .vs
                        // is never overwritten.
                        if (!File.Exists(Path.Combine(hiddenFolder, tmpfile)))
                        {
                            if (File.Exists(Path.Combine(directoryName, tmpfile)))
                            {
                                try
                                {
                                    File.Copy(Path.Combine(directoryName, tmpfile), Path.Combine(hiddenFolder, tmpfile));
                                    File.Delete(Path.Combine(directoryName, tmpfile));
                                }
                                catch (Exception ex1)
                                {
                                    UnhandledExceptionManager.LogExceptionHandler("SolutionPropertyService.GetSolutionSettingsFile: ", ex1);
                                    // If the copy or delete fails, for example because .vs does
                                    // not exist during a read, the path beside the solution is
                                    // returned instead.
                                    return Path.Combine(directoryName, tmpfile);
                                }
                            }
                        }

                        // With the option on, the .vs folder is used unless the move above
                        // failed.
                        directoryName = hiddenFolder;
                    }
                    else
                    {
                        // With the option off, a file found only in .vs is moved back beside the
                        // solution. When both copies exist, the one beside the solution is used.
                        if (File.Exists(Path.Combine(hiddenFolder, tmpfile)))
                        {
                            if (!File.Exists(Path.Combine(directoryName, tmpfile)))
                            {
                                try
                                {
                                    File.Copy(Path.Combine(hiddenFolder, tmpfile), Path.Combine(directoryName, tmpfile));
                                    File.Delete(Path.Combine(hiddenFolder, tmpfile));
                                }
                                catch (Exception ex2)
                                {
                                    UnhandledExceptionManager.LogExceptionHandler("SolutionPropertyService.GetSolutionSettingsFile: ", ex2);
                                    // If moving back fails, the file in .vs is used for this call.
                                    directoryName = hiddenFolder;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                UnhandledExceptionManager.LogExceptionHandler("GetSolutionSettingsFile: ", ex);
            }

            // An exception caught above leaves directoryName as it was at that point, usually the
            // solution's own folder.
            settingsFile = Path.Combine(directoryName, tmpfile);
            return settingsFile;
        }

        public override void InitializeService()
        {
            base.InitializeService();
        }

        /// <summary>
        /// Closes the watcher through the same path as a solution close; the solution argument is
        /// null because the close handler does not read it.
        /// </summary>
        public override void UnloadService()
        {
            base.UnloadService();

            OnSolutionClosed(this, new SolutionEventArgs(null));
        }
    }
}
