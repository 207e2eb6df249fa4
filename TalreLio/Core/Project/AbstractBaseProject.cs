/*
 * Holds the shared state and behaviour of a project in the solution model: paths, names,
 * configurations, imports, tag prefixes, references and project files, which derived classes fill
 * in while loading. Build settings such as SignAssembly, AssemblyOriginatorKeyFile,
 * DocumentationFile and StartupObject are read and written through Visual Studio automation
 * (EnvDTE). Each of these calls first finds the live project object with
 * ProjectService.FindProjectByFileName(_fileName), and cached fields serve as the fallback when no
 * project is found or a FileNotFoundException escapes. Web-site projects get their imports and tag
 * prefixes by querying web.config XML with namespace-aware XPath built by PrepareXPath. ASP
 * detection is computed once and cached, and Clear empties the file list and drops the collections
 * so the object can be released.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Collections;
using System.Collections.Generic;

using EnvDTE;
using EnvDTE80;
using VSLangProj;
using VsWebSite;

using TalreLio.Core.Win32;
using TalreLio.Core.Services;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.LanguageBinding;

namespace TalreLio.Core.Project
{
    [Serializable()]
    public abstract class AbstractBaseProject : IProject, IComparable
    {
        protected const string MscorlibAssemblyName   = "mscorlib";
        protected const string MsVBAssemblyName       = "Microsoft.VisualBasic";

		/// <summary>
		/// Set only by derived classes; the shown code reads it back through Unsupported.
		/// </summary>
		protected bool _unsupported;
        protected bool _caseSensitive;
        protected string _projectUniqueName;
        protected CustomStringCollection  _imports;
        protected CustomStringCollection  _tagPrefixes;
        /// <summary>
        /// Unknown is rewritten to Library the first time OutputType is read, and
        /// CompiledOutputName reads this field directly.
        /// </summary>
        protected ProjectOutputType       _outputType;
        protected ISolution               _solution;
        protected ProjectReferencesArray  _referencedAssemblies;
        protected IConfiguration          _activeConfiguration;		
        protected ReferencesEvents        _referenceEvents;
        protected ImportsEvents           _importsEvents;
        /// <summary>
        /// Holds the sign flag as text, such as "True" or "False" written by the SignAssembly
        /// setter, so that bool.TryParse and Convert.ToBoolean can read it back when the DTE lookup
        /// is not available.
        /// </summary>
        protected string                  _signAssembly;
        protected AssemblyReferencesEvents _webReferencesEvents;
        protected string _assemblyOriginatorKeyFile;
        protected string _documentationFile;
        protected string _startupObject;

		// cache for isAspProject
		private bool _isAspProjectInit;
        /// <summary>
        /// Valid only when _isAspProjectInit is true; both are set together on every exit path of
        /// IsAspProject and are never reset, so the first answer is kept for the object's lifetime,
        /// even across Clear.
        /// </summary>
        private bool _isAspProject;
        public abstract ProjectLanguage Language
        {
            get;
        }

    	protected string                       _baseDirectory = string.Empty;
        protected string                       _fileName      = string.Empty;
        protected string                       _projectName   = "New Project";
        protected string                       _projectGuid   = string.Empty;
        protected string                       _rootNamespace = string.Empty;
        protected string                       _assemblyName  = string.Empty;
        protected ProjectFileListDictionary    _projectFiles        = new ProjectFileListDictionary();
        protected ProjectReferenceDictionary   _referencedProjects  = new ProjectReferenceDictionary();
        protected ArrayList                    _configurations = new ArrayList();
        /// <summary>
        /// Keys are project file names; AssemblyAttributes treats each key as a file whose
        /// compilation unit is asked for its assembly attributes, and the values stored here are
        /// ignored there.
        /// </summary>
        private Hashtable _assemblyAttributesCache = new Hashtable();
        protected bool _isManaged = true;

		#region ISerializable

        protected AbstractBaseProject()
        {
            
        }

        #endregion

        public bool IsInDeferredState
		{
		    get
		    {
		        return _isInDeferredState;
		    }
		    set
		    {
		        _isInDeferredState = value;
		    }
		}
		#region Properties

		public string UniqueName
		{
			get { return _projectUniqueName; }
		}

		public bool IsManaged
		{
			get { return _isManaged; }
		}

		public bool IsDotNetCoreProject
		{
			get
			{
			    // A plain type test: only instances of WebvNextASPNET5AddInProject or its
			    // subclasses report true.
			    return this is WebvNextASPNET5AddInProject;
			}
		}

	    public bool IsAspProject
        {
            get
            {
                // Returns the cached answer so the directory probe and the file scan run at most
                // once per instance.
                if (_isAspProjectInit)
                {
                    return _isAspProject;
                }

                // Rebuilds the shared static aspFilter before it is consulted, so the lookups
                // below always see the full aspExtensions list.
                InitExtentions();

                string lowerName = FileName;

                if (lowerName != null)
                {
                    if (lowerName.Length > 0)
                    {
                        // A FileName that names an existing folder (a file-system web site rather
                        // than a project file) counts as an ASP project on its own.
                        if (Directory.Exists(lowerName))
                        {
                            _isAspProjectInit = true;
                            _isAspProject = true;
                            return true;
                        }
                    }
                }

                if (this._projectFiles != null)
                {
                    // Stops at the first file whose extension, or whose inner extension once the
                    // last one is stripped, is in aspFilter; if no file matches, the result falls
                    // through to false.
                    for (int i = this._projectFiles.Count, k = 0; k < i; k++)
                    {
                        var file = _projectFiles[k];
                        string test = file.FullName;
                        if (test != null)
                        {
                            // test the file extension
                            if (aspFilter.ContainsKey(Path.GetExtension(test)))
                            {
                                _isAspProjectInit = true;
                                _isAspProject = true;
                                return true;
                            }

                            // in case of css.designer.cs get *.designer.cs 
                            string designerFile = Path.GetExtension(test);
                            if (designerFile != null)
                            {
                                if (designerFile.Length > 0)
                                {
                                    // .cs file extension should exist and not first
                                    if ((designerFile.Length < test.Length))
                                    {
                                        // Strips the last extension so a compound name can be
                                        // tested again, for example "Site.Master.cs" loses ".cs"
                                        // to become "Site.Master", whose extension ".Master" is
                                        // then looked up.
                                        test = test.Substring(0, test.Length - (designerFile.Length));
                                        if (test != null)
                                        {
                                            if (test.Length > 0)
                                            {
                                                if (aspFilter.ContainsKey(Path.GetExtension(test)))
                                                {
                                                    _isAspProjectInit = true;
                                                    _isAspProject = true;
                                                    return true;
                                                }
                                            }
                                        }                                        
                                    }
                                }
                            }
                        }
                    }
                }

                _isAspProjectInit = true;
                _isAspProject = false;
                return false;
            }
        }

        private static readonly string[] aspExtensions =
        {
            ".ASAX",
            ".ASHX",
            ".ASPX",
            ".ASMX",
            ".ASCX",
            ".MASTER"
        };
        /// <summary>
        /// Static and shared by every project instance; InitExtentions clears and refills it from
        /// aspExtensions each time IsAspProject computes a fresh result.
        /// </summary>
        static CaseInsensitiveDictionary aspFilter = new CaseInsensitiveDictionary((new List<string>(aspExtensions)));

        

        private bool _isInDeferredState;

        public string DocumentationFile
        {
            get
            {
                return this._documentationFile;
            }
            set
            {
                this._documentationFile = value;
            }
        }

        public string StartupObject
        {
            get
            {
                return this._startupObject;
            }
            set
            {
                this._startupObject = value;
            }
        }

        public string RootNamespace
        {
            get
            {
                return this._rootNamespace;
            }
        }

        public bool CaseSensitive
        {
            get
            {
                return this._caseSensitive;
			}
        }

		public bool Unsupported
		{
			get { return _unsupported; }
		}

		public string CompiledOutputName
        {
            get
            {
                // Without a usable configuration there is no output path, so an empty string is
                // returned instead of a partial path.
                if (this.ActiveConfiguration != null) {
                    // Reads the field rather than OutputType, so a still-Unknown type gives ".exe"
                    // here; once OutputType has been read, the field holds Library and ".dll" is
                    // used.
                    string moduleFilePath = this._outputType == ProjectOutputType.Library ? ".dll" : ".exe";
                    // Example: OutputPath "bin\Debug\" and assembly name "Shop" give
                    // "bin\Debug\Shop.dll", which is then resolved against _baseDirectory into an
                    // absolute path.
                    string moduleFile = this.ActiveConfiguration.OutputPath + this._assemblyName + moduleFilePath;
                    return FileUtilityService.RelativeToAbsolutePath(_baseDirectory, moduleFile);
                } else {
                    return string.Empty;
                }
            }
        }

        public string AssemblyName
        {
            get
            {
                return this._assemblyName;
            }
        }

		// 'neither exe or dll' = use exe
		// 'exe and dll' = use exe because compile to this module containing Module1 or Program class with handles the TalreLio or static void Main method.
        public ProjectOutputType OutputType
        {
            get
            {
                // Writes Library back into the field, so the default also affects later direct
                // reads of _outputType such as the one in CompiledOutputName.
                if (_outputType == ProjectOutputType.Unknown) {
                    _outputType = ProjectOutputType.Library;
                }
                return _outputType;
            }
        }

        public ArrayList Configurations
        {
            get
            {
                return _configurations;
            }
        }

        #endregion

        #region Properties IProject

        public string FileName
        {
            get
            {
                return _fileName;
            }
            set
            {
                _fileName = value;
            }
        }

        public IConfiguration ActiveConfiguration
        {
            get
            {
                // When nothing has been set explicitly, the first entry of _configurations is
                // returned, but it is not stored, so a later change to the list changes the
                // answer.
                if (_activeConfiguration == null) {
					// the configurations is always fallback tryed
					if (_configurations != null)
					{
						if (_configurations.Count > 0)
						{
							return (IConfiguration)_configurations[0];
						}
					}
                }

                // After Clear, _configurations is null, so this returns null unless a
                // configuration was set again.
                return _activeConfiguration;
            }
            set
            {
                this._activeConfiguration = value;
            }
        }

        public string Guid
        {
            get
            {
                return this._projectGuid;
            }
        }

        public CustomStringCollection Imports
        {
            get
            {
                return _imports;
            }
        }

        public CustomStringCollection TagPrefixes
        {
            get
            {
                return _tagPrefixes;
            }
        }

        public ProjectReferencesArray ReferencedAssemblies
        {
            get
            {
                return _referencedAssemblies;
            }
        }

        public ProjectReferenceDictionary ReferencedProjects
        {
            get
            {
                return _referencedProjects;
            }
        }

		public ISolution Solution
		{
		    get { return _solution; }
		}

	    public string BaseDirectory
        {
            get
            {
                return this._baseDirectory;
            }
        }

        public string Name
        {
            get
            {
                return this._projectName;
            }
            set
            {
                this._projectName = value;
            }
        }

        public string DisplayName
        {
            get
            {
                // When the project name is an existing directory path, only its last folder name
                // is shown, for example a path ending in "Shop" yields "Shop"; any other name is
                // returned unchanged.
                if (this._projectName != null) {
                    try
                    {
                        if (Directory.Exists(_projectName))
                        {
                            return new DirectoryInfo(this._projectName).Name;
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
                return this._projectName;
            }
        }

        public ProjectFileListDictionary ProjectFiles
        {
            get
            {
                return this._projectFiles;
            }
        }

        public Hashtable AssemblyAttributesCache
        {
            get
            {
                return this._assemblyAttributesCache;
            }
        }

        public Hashtable AssemblyAttributes
        {
            get
            {
                // A new table is built on every read and nothing is written back into the cache;
                // files whose compilation unit is missing or has no assembly attributes are left
                // out.
                Hashtable h = new Hashtable();
                if (this._assemblyAttributesCache != null) {
					// The parser service is resolved before the loop and used for every cached
					// file name, keyed together with this project's name.
					IParserService parserService  = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
					foreach (object o in this._assemblyAttributesCache.Keys) {
                        string fileName = (string)o;
						ICompilationUnit unit = parserService.GetCompilationUnitFromProjectFileName(_projectName, fileName);
                        if (unit != null) {
                            if (unit.AssemblyAttributes != null) {
                                if (unit.AssemblyAttributes.Count > 0) {
                                    h.Add(fileName, unit.AssemblyAttributes);
                                }
                            }
                        }
                    }
                }
                return h;
            }
        }

        public bool SignAssembly
        {
            get
            {
                try
                {
					// Web vNext projects trust their stored text value first; any other project,
					// or an empty or unparsable value, goes to the DTE lookup.
					if (this is WebvNextASPNET5AddInProject)
					{
						if (_signAssembly != null)
						{
							if (_signAssembly.Length > 0)
							{
								bool b = false;
								if (bool.TryParse(_signAssembly, out b))
								{
									return b;
								}
							}
						}
					}

					return GetPropertySignAssembly();
				}
                catch (FileNotFoundException)
                {
                    if (_signAssembly != null)
                    {
                        if (_signAssembly.Length > 0)
                        {
                            bool b = false;
                            if (bool.TryParse(_signAssembly, out b))
                            {
                                return b;
                            }
                        }
                    }
                }

                return false;
            }
            set
            {
                // Stores Convert.ToString(bool), that is "True" or "False", which the getter's
                // bool.TryParse can read back; the DTE project itself is changed only through
                // SetSignAssembly.
                this._signAssembly = Convert.ToString(value);
            }
        }

        public string AssemblyOriginatorKeyFile
        {
            get
            {
                try
                {
                    // Prefers the live DTE value; if the lookup throws FileNotFoundException, the
                    // cached field is returned instead.
                    return this.GetPropertyValueAssemblyOriginatorKeyFile();
                }
                catch (FileNotFoundException)
                {
					return _assemblyOriginatorKeyFile;
				}
            }
            set
            {
                // Updates only the cached field; SetAssemblyOriginatorKeyFile writes to the DTE
                // project.
                _assemblyOriginatorKeyFile = value;
            }
        }

	    public bool WasParsed
	    {
	        get { return _wasParsed; }
	        set { _wasParsed = value; }
	    }

	    #endregion


        #region Project methods

	    private bool _wasParsed;
        /// <summary>
        /// Hook for derived classes, called once their project has finished loading; the base does
        /// nothing.
        /// </summary>
        public virtual void AfterProjectLoadComplete()
        {
        }

        /// <summary>
        /// Removes every project file that matches at least one of the given patterns; a null
        /// pattern array or a null file list leaves the project unchanged.
        /// </summary>
        public void FilterProjectFilesByPatterns(string[] patterns)
        {
			if (patterns == null)
	        {
				return;
	        }

        	if (this._projectFiles == null)
        	{
        		return;
        	}

        	int patternsCount = patterns.Length;
        	int projectFilesCount = this._projectFiles.Count;
            // Indices are gathered first and removed afterwards in a single RemoveMany call, so
            // removing files does not shift the indices still being scanned.
            List<int> projectFilesToRemove = new List<int>(projectFilesCount);

            // create a list of items that we will remove
            for (int i = 0; i < projectFilesCount; i++)
            {
                IProjectFile file = this._projectFiles[i];
                if (file != null)
                {
                    for (int k = 0; k < patternsCount; k++)
                    {
                        if (file.Match(patterns[k]))
                        {
                            projectFilesToRemove.Add(i);
                            break;
                        }
                    }
                }
            }
            if (projectFilesToRemove.Count > 0)
            {
                try
                {
                    // A failure here is logged instead of thrown, so some files may remain in the
                    // list.
                    this._projectFiles.RemoveMany(projectFilesToRemove);

                }
                catch (Exception ex)
                {
                    UnhandledExceptionManager.LogExceptionHandler(ex);

                    UnhandledExceptionManager.LogHandler("RemoveMany diagnostic information:");
                    StringBuilder sb = new StringBuilder();

                    // Logs the planned indices as a comma-separated list, for example "2,5,9", to
                    // help diagnose the failed removal.
                    foreach (int number in projectFilesToRemove)
                    {
                        if (sb.Length > 0)
                        {
                            sb.Append(",");
                        }
                        sb.Append(number);
                    }

                    UnhandledExceptionManager.LogHandler("projectFilesToRemove: " + sb.ToString());
                }
            }
        }

        public virtual void Clear()
        {
            if (_projectFiles != null)
            {
                // Each file is cleared first so it can let go of its own data before the
                // dictionary itself is emptied.
                for (int i = 0, projectFilesCount = _projectFiles.Count; i < projectFilesCount; i++)
                {
                    IProjectFile file = this._projectFiles[i];
                    if (file != null)
                    {
                    	file.Clear();
                    }
                }
                _projectFiles.Clear();
            }

            // After this the collections read as null, so callers of Imports, TagPrefixes,
            // Configurations or ActiveConfiguration must expect null; referenced projects and
            // assemblies are kept.
            _imports = null;
            _tagPrefixes = null;
            _activeConfiguration = null;
            _configurations = null;
            _referenceEvents = null;
            _importsEvents = null;
            _webReferencesEvents = null; 
        }

        public bool IsContainsReferencedProject(string projectName)
        {
            if (_referencedProjects.Contains(projectName))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Finds a property by exact, case-sensitive name on a DTE project object and returns its
        /// value, or null if the object is not an EnvDTE.Project, the property is missing or any
        /// DTE call fails.
        /// </summary>
        public static Object GetPropertyFromProjectDTE(Object projectObject, String propertyName)
        {
            EnvDTE.Project objectItem = projectObject as EnvDTE.Project;

            if (objectItem != null)
            {
                EnvDTE.Properties properties = null;
                EnvDTE.Property property = null;
                try
                {
                    try
                    {
                        // A failure to get the property collection is logged through the
                        // handled-exception service and then treated as a missing property.
                        properties = objectItem.Properties;
                    }
                    catch (Exception ex)
                    {
						var ExceptionHandlingService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
						ExceptionHandlingService.LogExceptionHandler(ex);
                    }

                    if (properties != null)
                    {
                        try
                        {
                            // DTE collections are 1-based, so the loop goes from 1 to Count
                            // inclusive.
                            for (int i = properties.Count, n = 1; n <= i; n++)
                            {
                                EnvDTE.Property p = properties.Item(n);
                                if (String.Equals(p.Name, propertyName))
                                {
                                    property = p;
                                    break;
                                }
                            }
                        }
                        catch (Exception)
                        {
                        }

                        if (property != null)
                        {
                            try
                            {
                                // The value is read before the finally block releases the COM
                                // wrappers, so the returned object does not depend on them.
                                return property.Value;
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                }
                finally
                {
                    // Runs on every path, including the early return, so the COM references taken
                    // above are always released.
                    Win32.MemoryUtil.ReleaseComObject(ref property);
                    Win32.MemoryUtil.ReleaseComObject(ref properties);                    
                }
            }
            return null;
        }

        public static Object GetProperty(string fileName, string propertyName)
        {
            // Static form: finds the DTE project by file name and reads the named property from
            // it.
            EnvDTE.Project objectItem = ProjectService.FindProjectByFileName(fileName);
            return GetPropertyFromProjectDTE(objectItem, propertyName);
        }

		
		/// <summary>
		/// Instance form for this project's file; a FileNotFoundException from the lookup is turned
		/// into null instead of reaching the caller.
		/// </summary>
		public virtual Object GetProperty(string propertyName)
		{
			try
			{
				return GetProperty(_fileName, propertyName);
			}
			catch (FileNotFoundException)
			{
			}
			return null;
		}

		/// <summary>
		/// Reads from the DTE project's active build configuration, not from the project-level
		/// properties that GetProperty uses.
		/// </summary>
		public Object GetPropertyFromActiveConfiguration(String propertyName)
        {
            try
            {
                return GetPropertyValueFromFile(propertyName);
            }
            catch (FileNotFoundException)
            {
            }
            return null;
        }


        /// <summary>
        /// Writes a project-level property through DTE; nothing happens if the project cannot be
        /// found.
        /// </summary>
        public void SetProperty(string propertyName, Object value)
        {
            EnvDTE.Project project = ProjectService.FindProjectByFileName(this._fileName);
            if (project != null)
            {
                EnvDTE.Properties properties = null;
                EnvDTE.Property property = null;
                try
                {
                    properties = project.Properties;
                    if (properties != null)
                    {
                        // Only the assignment below is guarded, so a failure in the lookup by name
                        // leaves this method, after the finally block has released the COM
                        // objects.
                        property = properties.Item(propertyName);
                        if (property != null)
                        {
                            try
                            {
                                property.Value = value;
                            }
                                // IndexOutOfRangeException
                                //   The index is out of range.
                            catch (Exception)
                            {
                            }
                        }

                    }
                }
                finally
                {
                    Win32.MemoryUtil.ReleaseComObject(ref property);
                    Win32.MemoryUtil.ReleaseComObject(ref properties);
                }
            }
        }

        /// <summary>
        /// Writes SignAssembly directly on the DTE project; every failure is ignored, and the
        /// cached _signAssembly text is not touched.
        /// </summary>
        public void SetSignAssembly(bool sign)
        {
            EnvDTE.Project project = ProjectService.FindProjectByFileName(this._fileName);
            if (project != null)
            {
                EnvDTE.Property property = null;
                try
                {
                    property = project.Properties.Item("SignAssembly");
                    if (property != null)
                    {
                        property.Value = sign;
                    }
                }
                catch
                {
                }
                finally
                {
                    Win32.MemoryUtil.ReleaseComObject(ref property);
                }
            }
        }

        /// <summary>
        /// Like SetSignAssembly but for the key file path; all failures are ignored and the cached
        /// field is left unchanged.
        /// </summary>
        public void SetAssemblyOriginatorKeyFile(string fileName)
        {
            EnvDTE.Project project = ProjectService.FindProjectByFileName(this._fileName);
            if (project != null)
            {
                EnvDTE.Property property = null;
                try
                {
                    property = project.Properties.Item("AssemblyOriginatorKeyFile");
                    if (property != null)
                    {
                        property.Value = fileName;
                    }
                }
                catch
                {
                }
                finally
                {
                    Win32.MemoryUtil.ReleaseComObject(ref property);
                }
            }
        }

        /// <summary>
        /// Only add-in based projects fill these caches: the documentation file is fetched once and
        /// kept while it is non-null, while the startup object is read again on every call.
        /// </summary>
        public void CacheProperties()
        {
            if (this is AbstractProjectAddIn)
            {
                if (this._documentationFile == null)
                {
                    this._documentationFile = GetPropertyFromActiveConfiguration("DocumentationFile") as string;
                }

                this._startupObject = this.GetProperty("StartupObject") as string;
            }
        }


        #endregion

        #region IComparable

        /// <summary>
        /// Orders projects by name with string.Compare (culture-sensitive); the argument must be an
        /// IProject, and a null name on either side throws ArgumentNullException.
        /// </summary>
        int IComparable.CompareTo(object projectObject)
        {
            string name = this.Name;
            string projectName = ((IProject)projectObject).Name;
            if (name == null)
            {
                throw new ArgumentNullException("IComparable.CompareTo: projectObject1 name");
            }
            if (projectName == null)
            {
                throw new ArgumentNullException("IComparable.CompareTo: projectObject2 name");
            }
            return string.Compare(name, projectName);
        }

        #endregion


        /// <summary>
        /// Always replaces _imports with a new collection, even for a null document, so stale
        /// imports from an earlier load are dropped.
        /// </summary>
        protected void LoadWebSiteImportsVS2005(XmlDocument document)
	    {
	        _imports = new CustomStringCollection();
            if (document != null)
            {
	            // Namespaces from the site's own web.config come first, then those from the
	            // runtime's machine-level Config\web.config are added after them.
	            LoadWebSiteImportsVS2005namespaces(document, _imports);

	            // read also from <path>/config/web.config
	            string location = Path.Combine(Path.Combine(System.Runtime.InteropServices.RuntimeEnvironment.GetRuntimeDirectory(), "Config"), "web.config");
	            if (location != null)
                if (File.Exists(location))
                {
					XmlDocument seperate = new XmlDocument();
					// With no resolver, loading the runtime web.config does not fetch any external
					// DTDs or entities.
					seperate.XmlResolver = null;
					seperate.Load(location);

                    if (seperate != null)
                    {
						LoadWebSiteImportsVS2005namespaces(seperate, _imports);
                    }
                }
	        }
	    }

        /// <summary>
        /// Adds the namespace attribute of every pages/namespaces/add element in c to d; an element
        /// whose attribute cannot be read is logged and skipped.
        /// </summary>
        private void LoadWebSiteImportsVS2005namespaces(XmlDocument c, CustomStringCollection d)
        {                        
			if (c.DocumentElement != null)
			{
				XmlNamespaceManager nsm = null;
				string defaultNamespaceUri = c.DocumentElement.GetAttribute("xmlns");
				if (defaultNamespaceUri != null)
				{
					// The default xmlns is bound to the prefix "ns" so that PrepareXPath can
					// qualify each step and the query matches elements in that namespace.
					nsm = new XmlNamespaceManager(c.NameTable);
					nsm.AddNamespace("ns", defaultNamespaceUri);
				}
	            XmlNodeList add = c.SelectNodes(PrepareXPath(nsm, "system.web/pages/namespaces/add"), nsm);
                if (add != null)
				{
					int count = add.Count;
				    for (int i = 0; i < count; i++)
					{
						string ns = null;
						try
						{
                            // An add element without a namespace attribute throws here; it is
                            // logged and the loop goes on with the next element.
                            ns = add[i].Attributes["namespace"].Value;
						}
						catch (Exception ex)
						{
							var ExceptionHandlingService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
							ExceptionHandlingService.LogExceptionHandler(ex);
							continue;
						}
						if (ns != null)
						{
							d.Add(ns);
						}
					}
				}
			}
        }

        /// <summary>
        /// Starts from the built-in asp prefixes and adds one "prefix;namespace" entry for each
        /// pages/controls/add element that has both attributes; the document must not be null.
        /// </summary>
        protected void LoadWebSiteTagPrefixes(XmlDocument document)
        {
            _tagPrefixes = new CustomStringCollection();
            LoadWebSiteTagPrefixesDefaults(_tagPrefixes);

            if (document.DocumentElement != null)
            {
                XmlNamespaceManager nsm = null;
				string defaultNamespaceUri = document.DocumentElement.GetAttribute("xmlns");
                if (defaultNamespaceUri != null)
                {
                    nsm = new XmlNamespaceManager(document.NameTable);
                    nsm.AddNamespace("ns", defaultNamespaceUri);
                }

                XmlNodeList add = document.SelectNodes(PrepareXPath(nsm, "system.web/pages/controls/add"), nsm);
               
                if (add != null)
                {
                    int count = add.Count;
                    string prefix = null;
                    string nameSpace = null;
                    for (int i = 0; i < count; i++)
                    {
                        // Both values are reset for each element so a value from the previous
                        // element cannot be paired with the current one.
                        prefix = null;
                        nameSpace = null;
                        try
                        {
                            XmlNode n = add[i];
                            if (n.Attributes != null)
							{
                                if (n.Attributes["tagPrefix"] != null)
								{
                                    if (n.Attributes["tagPrefix"].Value != null)
									{
                                        prefix = n.Attributes["tagPrefix"].Value.ToString();
									}
                                }
                                if (n.Attributes["namespace"] != null)
								{
                                    if (n.Attributes["namespace"].Value != null)
									{
                                        nameSpace = n.Attributes["namespace"].Value.ToString();
									}
								}
							}
                        }
                        catch (Exception ex)
                        {
                            var ExceptionHandlingService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                            ExceptionHandlingService.LogExceptionHandler(ex);
                            continue;
                        }
                        // Example: tagPrefix "uc" with namespace "My.Controls" is stored as
                        // "uc;My.Controls"; an element missing either attribute, such as a
                        // src-based user control, adds nothing.
                        if (prefix != null && nameSpace != null)
                        {
                            _tagPrefixes.Add(prefix + ";" + nameSpace);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Seeds the two standard asp prefixes in the same "prefix;namespace" form that
        /// LoadWebSiteTagPrefixes uses for entries read from web.config.
        /// </summary>
        private void LoadWebSiteTagPrefixesDefaults(CustomStringCollection collection)
        {
            collection.Add("asp;" + "System.Web.UI.WebControls"); // Namespace.Name
            collection.Add("asp;" + "System.Web.UI.WebControls.WebParts"); // Namespace.Name
        }

		/// <summary>
		/// Returns true for ".resx" and ".xsx" files, compared without case; any exception while
		/// reading the extension is logged and the file is treated as not excluded.
		/// </summary>
		protected static bool IsExclude(string fileName)
		{
			try
			{
				var s = Path.GetExtension(fileName);
				if (s.Equals(".RESX", StringComparison.OrdinalIgnoreCase)
					|| s.Equals(".XSX", StringComparison.OrdinalIgnoreCase)
					)
				{
					return true;
				}
			}
			catch (Exception ex)
			{
				UnhandledExceptionManager.LogExceptionHandler(@"IsExclude, file: """ + fileName + @""" ", ex);
			}

			return false;
		}

        /// <summary>
        /// When the DTE project exists, the result is its AssemblyOriginatorKeyFile value, or an
        /// empty string if reading it fails; only when no project is found is the cached field
        /// used.
        /// </summary>
        private string GetPropertyValueAssemblyOriginatorKeyFile()
        {
            String str = String.Empty;
            EnvDTE.Project objectItem = ProjectService.FindProjectByFileName(this._fileName);
            if (objectItem != null)
            {
                EnvDTE.Property property = null;

                try
                {
                    property = objectItem.Properties.Item("AssemblyOriginatorKeyFile");
                    if (property != null)
                    {
                        str = (String)property.Value;
                    }
                }
                catch
                {
                }
                finally
                {
                    Win32.MemoryUtil.ReleaseComObject(ref property);
                }
            }
            else
            {
                str = this._assemblyOriginatorKeyFile;
            }
            return str;
        }

        /// <summary>
        /// When the DTE project exists, its SignAssembly value is returned, with false for a null
        /// value or a failed read, and the cached text is not consulted; only when no project is
        /// found is _signAssembly parsed.
        /// </summary>
        private bool GetPropertySignAssembly()
        {
            EnvDTE.Project objectItem = ProjectService.FindProjectByFileName(this._fileName);
            if (objectItem != null)
            {
                EnvDTE.Property property = null;

                try
                {
                    property = objectItem.Properties.Item("SignAssembly");
                    if (property != null)
                    {
                        if (property.Value != null)
                        {
                            return (Boolean)property.Value;
                        }
                    }
                }
                catch
                {
                }
            }
            else
            {
                if (_signAssembly != null)
                {
                    if (_signAssembly.Length > 0)
                    {
                        try
                        {
                            // Convert.ToBoolean accepts "True" or "False" without regard to case;
                            // any other text throws, which is caught, and false is returned.
                            return Convert.ToBoolean(_signAssembly);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Despite the name, this reads the named property from the DTE active build configuration;
        /// every failure is swallowed and gives null.
        /// </summary>
        [System.Diagnostics.DebuggerStepThrough()]
        private Object GetPropertyValueFromFile(string propertyName)
        {
            EnvDTE.Project f = ProjectService.FindProjectByFileName(this._fileName);
            if (f != null)
            {
                try
                {
                    ConfigurationManager configurationManager = f.ConfigurationManager;
                    if (configurationManager != null)
                    {
                        if (configurationManager.ActiveConfiguration != null)
                        {
                            if (configurationManager.ActiveConfiguration.Properties != null)
                            {
                                Property property = configurationManager.ActiveConfiguration.Properties.Item(propertyName);
                                if (property != null)
                                {
                                    return property.Value;
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
            return null;
        }

		/// <summary>
		/// Qualifies each step of a slash-separated path with "ns:" when a namespace manager is
		/// given, and anchors the path anywhere in the document with "//".
		/// </summary>
		protected internal static string PrepareXPath(XmlNamespaceManager nsmRequest, string directiveXPath)
		{
			if (nsmRequest != null)
			{
				var pieces = directiveXPath.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
                if (pieces != null)
                {
                    int num = pieces.Length;
                    for (int i = 0; i < num; i++)
                    {
                        pieces[i] = "ns:" + pieces[i];
                    }

                    // Example: "system.web/pages/namespaces/add" becomes
                    // "//ns:system.web/ns:pages/ns:namespaces/ns:add"; without a manager the
                    // result is "//system.web/pages/namespaces/add".
                    return @"//" + string.Join("/", pieces);
                }
			}
		    return @"//" + directiveXPath;
		}

        /// <summary>
        /// Empties and refills the shared static aspFilter, using each extension as both key and
        /// value.
        /// </summary>
        private static void InitExtentions()
        {
            aspFilter.Clear();

            for (int num = aspExtensions.Length, k = 0; k < num; k++)
            {
                string extension = aspExtensions[k];
                aspFilter.Add(extension, extension);
            }
        }
    }
}
