/*
 * Loads an MSBuild project file, or a web-site folder, into the fields of AbstractBaseProject.
 * Load routes a directory to a folder scan plus web.config reading; a file gets its ToolsVersion
 * read first and is then loaded in full. The full load first tries
 * MsBuildProjectHelper.LoadProject, and if that throws it parses the raw XML with XPath instead.
 * Each path fills the same shared fields in the same order: project properties, configurations,
 * imports, references and files, and then the active configuration is chosen by name. Several
 * steps overwrite the global TalreLio.Core.Constants.Version from the ToolsVersion or
 * TargetFrameworkVersion they find.
 */
using System;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Xml.XPath;

using Microsoft.Win32;

using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Project;
using TalreLio.Core.Services;

namespace ErrorReporting
{
    /// <summary>
    /// Concrete subclasses supply Language and Name, which the loaders read to decide which
    /// properties and default references apply.
    /// </summary>
    internal abstract class MsBuildProject : AbstractBaseProject
    {
        /// <summary>
        /// MSBuild's project-file XML namespace. The XPath loaders below bind the "ns" prefix to
        /// the root element's own xmlns attribute.
        /// </summary>
        const string xmlns = "http://schemas.microsoft.com/developer/msbuild/2003";

        /// <summary>
        /// RootNamespace for C# projects, kept apart from _rootNamespace. For C#, _rootNamespace
        /// falls back to the parser's global namespace, so the two hold different values.
        /// </summary>
        string _rootNamespaceSymbol;
        /// <summary>
        /// The four VB option fields start with these defaults and are replaced only for
        /// VisualBasic projects. A read that throws keeps the current value.
        /// </summary>
        string _optionCompare = "Binary";
        string _optionExplicit = "On";
        string _optionStrict = "Off";
        string _optionInfer = "Off";

        /// <summary>
        /// Loading happens in Load, not in the constructor, so the fields hold only these defaults
        /// until Load runs.
        /// </summary>
        protected MsBuildProject() : base()
		{
		}

		/// <summary>
		/// Entry point. A path that names an existing directory is treated as a web site and
		/// scanned, and a file path is loaded as an MSBuild project. guid is stored as-is,
		/// configurationName selects the active configuration, and outputPath goes to the helper
		/// loader. Any exception is passed to IHandledExceptionService instead of propagating.
		/// </summary>
		public void Load(string filename, string guid, string configurationName, string outputPath)
		{
			// Path.GetDirectoryName returns null for a null path. For a folder path such as
			// C:\webs\site, the result is its parent, C:\webs.
			_baseDirectory = Path.GetDirectoryName(filename);
			_fileName      = filename;
			_projectGuid   = guid;

			try {
				// Only a non-empty path naming an existing directory takes the web-site route.
				// Everything else, including null, reaches the MSBuild loaders.
				if (filename != null){
					if (filename.Length > 0) {
						if (Directory.Exists(filename)) {
							this.LegacyFormatProjectFileHandler(filename);
							return;
						}
					}
				}

                // The one-argument overload reads only ToolsVersion to set Constants.Version. It
                // runs before the full load so that the TargetFrameworkVersion checks inside the
                // full load can overwrite it.
                LoadMsBuildProject(filename);
                LoadMsBuildProject(filename, configurationName, outputPath);
            } catch (Exception ex) {
				((IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService))).HandledExceptionHandler(ex);
            }
        }

        /// <summary>
        /// Returns the loaded value for the six names handled here and null for any other name.
        /// RootNamespace returns _rootNamespace for VisualBasic and _rootNamespaceSymbol for
        /// CSharp. For any other language the break falls through to null.
        /// </summary>
        public override object GetProperty(string propertyName)
        {
            switch (propertyName)
            {
                case "AssemblyName":
                    return _assemblyName;
                case "RootNamespace":
                    if (this.Language == ProjectLanguage.VisualBasic)
                        return _rootNamespace;
                    if (this.Language == ProjectLanguage.CSharp)
                        return _rootNamespaceSymbol;
                    break;
                case "OptionCompare":
                    return _optionCompare;
                case "OptionExplicit":
                    return _optionExplicit;
                case "OptionStrict":
                    return _optionStrict;
                case "OptionInfer":
                    return _optionInfer;
            }
            return null;
        }

        /// <summary>
        /// Loads a web site given as a folder. It first adds every supported file under the folder
        /// recursively, then reads web.config if one sits directly in that folder. Without
        /// web.config, no references or output type are set here.
        /// </summary>
        private void LegacyFormatProjectFileHandler(string filename)
        {
            this.LoadingFileFinder(filename);

            string webConfig = Path.Combine(filename, "web.config");
            if (File.Exists(webConfig)) {
                XmlDocument nameDocument = new XmlDocument();
                // With a null XmlResolver, web.config loads without resolving external DTDs or
                // entities.
                nameDocument.XmlResolver = null;
                nameDocument.Load(webConfig);

                if (nameDocument != null) {
                    this.LoadWebSiteOutputType(nameDocument);
                    this.LoadWebSiteRefVersionsVS05(nameDocument);
                    this.LoadWebSiteImportsVS2005(nameDocument);
                    // Order matters here. The XmlDocument overload replaces _referencedAssemblies
                    // with a new array, and the string overload then appends the Bin DLLs to it.
                    // Swapping the two calls would discard the Bin references.
                    this.LoadWebSiteReferencesVS2005(nameDocument);
                    this.LoadWebSiteReferencesVS2005(filename);
                    this.LoadWebSiteTagPrefixes(nameDocument);
                }
            }
        }

        /// <summary>
        /// Runs the full load. isVs2015 ends true only when MsBuildProjectHelper.LoadProject
        /// returned without throwing. Otherwise the raw XML is parsed. The chosen path fills
        /// properties, configurations, imports, references and files in that order. After that,
        /// configurationName picks the active configuration from whatever _configurations then
        /// holds.
        /// </summary>
        private void LoadMsBuildProject(string filename, string configurationName, string outputPath)
        {
            MsBuildProjectHelper msBuildProject = null;
            // These flags choose the fill path at the branch below.
            bool isIgnorChild = true;
            bool isVs2015= false;
            try
            {
                isIgnorChild = false;
                try
                {
                    // The helper is bound to the project file, and LoadProject receives this
                    // project and outputPath.
                    msBuildProject = new MsBuildProjectHelper(filename);
                    if (msBuildProject != null)
                    {
                        msBuildProject.LoadProject(this, outputPath);
                        // Set only after LoadProject returns, so a throw inside it leaves the flag
                        // false.
                        isVs2015 = true;
                    }
                }
                catch (Exception ex2015)
                {
                    isVs2015 = false;
                    // A failure is logged, not rethrown, and control reaches the XML fallback
                    // further down.
                    UnhandledExceptionManager.LogExceptionHandler("LoadProject using MsBuilder 2015 error: ", ex2015);
                }
            }
            catch (System.Reflection.TargetInvocationException)
            {
                // For a TargetInvocationException, a fresh helper is created and initialized with
                // Initialize instead of LoadProject.
                msBuildProject = new MsBuildProjectHelper(filename);
                if (msBuildProject != null)
                {
                    msBuildProject.Initialize(this, outputPath);
                }
            }catch (Exception ex)
            {
                isIgnorChild = false;
                // The logged text chains one level of inner exception, for example "LoadProject
                // using MsBuilder error: X, Inner Error: Y".
                string errText = ex.Message;
                if(ex.InnerException != null)
                {
                    errText = string.Concat(errText, ", Inner Error: ", ex.InnerException.Message);
                }
              ((IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService))).LogHandler("LoadProject using MsBuilder error: " + errText);
            }

            if (isIgnorChild)
            {

                // Build-engine path using the Final and Evaluated property accessors. _imports is
                // recreated just before GetEvaluatedImports fills it. _configurations,
                // _referencedProjects and _projectFiles are not recreated, so entries already in
                // them remain.
                this.LoadProjectPropertiesUsingMsBuild(msBuildProject);
                this.LoadConfigurationsUsingMsBuild(msBuildProject);
                _imports = new CustomStringCollection();
                msBuildProject.GetEvaluatedImports(_imports);
                this.SetupReferenceAssembliesListsUsingMsBuild(msBuildProject);
                msBuildProject.AddEvaluatedProjectFiles(this, _projectFiles);

            }
            else if (isVs2015)
            {
                // Properties are read before configurations because
                // LoadConfigurationsUsingMsBuild2015 calls SetPropertyValue("Configuration", ...)
                // on this shared loader for each name. The import, reference and file reads that
                // follow run against the loader in the state those calls leave.
                this.LoadProjectPropertiesUsingMsBuild2015(msBuildProject);
                this.LoadConfigurationsUsingMsBuild2015(msBuildProject);
                _imports = new CustomStringCollection();
                msBuildProject.GetImports(_imports);
                this.SetupReferenceAssembliesListsUsingMsBuild2015(msBuildProject);
                msBuildProject.AddProjectItemFiles(this, _projectFiles);
            }
            else
            {
                // Raw XML path. LoadDocument returns null when the file is missing or fails to
                // load, and it sets _unsupported in that case. Then none of the XML loaders run.
                XmlDocument doc = this.LoadDocument(filename);
                if (doc != null)
                {
                    this.LoadProject(doc);
                    this.LoadConfigurations(doc);
                    this.LoadImports(doc);
                    this.LoadReferenceAssemblies(doc);
                    this.LoadFilesList(doc);
                }
            }

            // Set the configuration
            if (configurationName != null)
            {
                // Matching is ordinal and ignores case, so "release" selects a configuration named
                // "Release". The loop does not stop at a match, so the last matching entry wins.
                // With no match, _activeConfiguration keeps its previous value.
                if (configurationName.Length > 0 && _configurations != null)
                {
                    for (int i = 0, n = _configurations.Count; i < n; i++)
                    {
                        IConfiguration config = (IConfiguration)_configurations[i];
                        if (String.Compare(config.Name, configurationName, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            _activeConfiguration = config;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the assembly reference list for the build-engine path. It starts with mscorlib,
        /// plus the VB runtime for VisualBasic, at a version derived from TargetFrameworkVersion.
        /// The helper then adds the evaluated Reference, ProjectReference and COMReference items,
        /// splitting them between _referencedAssemblies and _referencedProjects.
        /// </summary>
        private void SetupReferenceAssembliesListsUsingMsBuild(MsBuildProjectHelper loader)
        {
            _referencedAssemblies = new ProjectReferencesArray();
            // Default version word. Only a value longer than two characters that starts with "v4"
            // switches it. For example "v4.5" gives 0x00040000, while "v3.5", or a bare "v4" of
            // length 2, keeps 0x00020000.
            uint version = 0x00020000;
            string NetTargetVersion = loader.GetFinalPropertyValue("TargetFrameworkVersion");
            if (NetTargetVersion != null)
            {
                if(NetTargetVersion.Length > 2)
                {
                    if (NetTargetVersion[0] == 'v')
                    {
                        if (NetTargetVersion[1] == '4')
                        {
                            version = 0x00040000;
                        }
                    }
                }
                
            }

            _referencedAssemblies.Add(new ProjectReference(AbstractBaseProject.MscorlibAssemblyName, version));
            if (this.Language.Equals(ProjectLanguage.VisualBasic))
            {
                _referencedAssemblies.Add(new ProjectReference(AbstractBaseProject.MsVBAssemblyName, version));
            }

            loader.AddEvaluatedReferences(this, _referencedAssemblies, _referencedProjects, "Reference");
            loader.AddEvaluatedReferences(this, _referencedAssemblies, _referencedProjects, "ProjectReference");
            loader.AddEvaluatedReferences(this, _referencedAssemblies, _referencedProjects, "COMReference");
        }

        /// <summary>
        /// Same as SetupReferenceAssembliesListsUsingMsBuild, except that it reads the cached
        /// TargetFrameworkVersion and adds references with AddItemReferences. The version rule is
        /// the same: "v4.x" gives 0x00040000 and anything else gives 0x00020000.
        /// </summary>
        private void SetupReferenceAssembliesListsUsingMsBuild2015(MsBuildProjectHelper loader)
        {
            _referencedAssemblies = new ProjectReferencesArray();
            uint version = 0x00020000;
            string NetTargetVersion = loader.GetCachedPropertyValue("TargetFrameworkVersion");
            if (NetTargetVersion != null)
            {
                if (NetTargetVersion.Length > 2)
                {
                    if (NetTargetVersion[0] == 'v')
                    {
                        if (NetTargetVersion[1] == '4')
                        {
                            version = 0x00040000;
                        }
                    }
                }

            }

            _referencedAssemblies.Add(new ProjectReference(AbstractBaseProject.MscorlibAssemblyName, version));
            if (this.Language.Equals(ProjectLanguage.VisualBasic))
            {
                _referencedAssemblies.Add(new ProjectReference(AbstractBaseProject.MsVBAssemblyName, version));
            }

            loader.AddItemReferences(this, _referencedAssemblies, _referencedProjects, "Reference");
            loader.AddItemReferences(this, _referencedAssemblies, _referencedProjects, "ProjectReference");
            loader.AddItemReferences(this, _referencedAssemblies, _referencedProjects, "COMReference");
        }

        /// <summary>
        /// Reads project properties from raw XML. Every XPath takes the first matching
        /// PropertyGroup child in document order, so a value in an unconditioned group listed first
        /// wins over the same property in a later conditional group. Properties with no matching
        /// element keep their earlier values.
        /// </summary>
        private void LoadProject(XmlDocument document)
        {
            IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
            // Set first so that _rootNamespace is never left unset. For C# projects it stays the
            // global namespace, and RootNamespace goes to _rootNamespaceSymbol.
            _rootNamespace = parserService.GlobalNamespace;

            string xmlNameSpaceName = document.DocumentElement.GetAttribute("xmlns");
            // The "ns" prefix is bound to the root's xmlns attribute so that the prefixed paths
            // below match elements in that namespace.
            XmlNamespaceManager xmlNameSpaceManger = new XmlNamespaceManager(document.NameTable);
            xmlNameSpaceManger.AddNamespace("ns", xmlNameSpaceName);

            XmlNode node = null;

            node = document.DocumentElement.SelectSingleNode("ns:PropertyGroup/ns:RootNamespace", xmlNameSpaceManger);
            if (node != null)
            {
                if (this.Language == ProjectLanguage.VisualBasic)
                    _rootNamespace = node.InnerText;
                else if (this.Language == ProjectLanguage.CSharp)
                    _rootNamespaceSymbol = node.InnerText;
            }
            node = document.DocumentElement.SelectSingleNode("ns:PropertyGroup/ns:AssemblyName", xmlNameSpaceManger);
            if (node != null)
                _assemblyName = node.InnerText;

            if (this.Language == ProjectLanguage.VisualBasic)
            {
                node = document.DocumentElement.SelectSingleNode("ns:PropertyGroup/ns:OptionCompare", xmlNameSpaceManger);
                if (node != null)
                    _optionCompare = node.InnerText;
                node = document.DocumentElement.SelectSingleNode("ns:PropertyGroup/ns:OptionExplicit", xmlNameSpaceManger);
                if (node != null)
                    _optionExplicit = node.InnerText;
                node = document.DocumentElement.SelectSingleNode("ns:PropertyGroup/ns:OptionStrict", xmlNameSpaceManger);
                if (node != null)
                    _optionStrict = node.InnerText;
                node = document.DocumentElement.SelectSingleNode("ns:PropertyGroup/ns:OptionInfer", xmlNameSpaceManger);
                if (node != null)
                    _optionInfer = node.InnerText;
            }

            // Library, WinExe and Exe map by exact, case-sensitive text. Any other text gives
            // Unknown, and an exception during mapping falls back to Library.
            node = document.DocumentElement.SelectSingleNode("ns:PropertyGroup/ns:OutputType", xmlNameSpaceManger);
            if (node != null)
            {
                try
                {
                    string temp = node.InnerText;
                    switch (temp)
                    {
                        case "Library":
                            _outputType = ProjectOutputType.Library;
                            break;
                        case "WinExe":
                            _outputType = ProjectOutputType.WinExe;
                            break;
                        case "Exe":
                            _outputType = ProjectOutputType.Exe;
                            break;
                        default:
                            _outputType = ProjectOutputType.Unknown;
                            break;
                    }
                }
                catch
                {
                    _outputType = ProjectOutputType.Library;
                }
            }
            // Re-applies the ToolsVersion rule to Constants.Version from this already-loaded
            // document.
            this.LoadMsBuildProject(document);

            node = document.DocumentElement.SelectSingleNode("ns:PropertyGroup/ns:AssemblyOriginatorKeyFile", xmlNameSpaceManger);
            if (node != null)
            {
                _assemblyOriginatorKeyFile = node.InnerText;
            }
            node = document.DocumentElement.SelectSingleNode("ns:PropertyGroup/ns:SignAssembly", xmlNameSpaceManger);
            if (node != null)
            {
                _signAssembly = node.InnerText;
            }
            // Takes the first non-empty DocumentationFile across all PropertyGroups. For example,
            // an empty value in the Debug group followed by a filled value in the Release group
            // yields the Release value.
            XmlNodeList nodes = document.DocumentElement.SelectNodes("ns:PropertyGroup/ns:DocumentationFile", xmlNameSpaceManger);
            if (nodes != null)
            {
                if (nodes.Count > 0)
                {
                    for (int i = 0; i < nodes.Count; i++)
                    {
                        XmlNode itemNode = nodes[i];
                        if (itemNode.InnerText != null)
                        {
                            if(itemNode.InnerText.Length > 0)
                            {
                                _documentationFile = itemNode.InnerText;
                                break;
                            }
                        }
                    }
                }
            }
            node = document.DocumentElement.SelectSingleNode("ns:PropertyGroup/ns:StartupObject", xmlNameSpaceManger);
            if (node != null)
            {
                _startupObject = node.InnerText;
            }

        }

        /// <summary>
        /// Rebuilds references from raw XML. It seeds mscorlib, plus the VB runtime for
        /// VisualBasic, then makes three passes over Reference, COMReference and ProjectReference
        /// elements anywhere in the document. Each element becomes a ProjectReference. Project-type
        /// entries go to _referencedProjects keyed by Name, and the rest are appended to
        /// _referencedAssemblies.
        /// </summary>
        private void LoadReferenceAssemblies(XmlDocument document)
        {
            _referencedAssemblies = new ProjectReferencesArray();

            string xmlNameSpaceName = document.DocumentElement.GetAttribute("xmlns");
            XmlNamespaceManager xmlNameSpaceManger = new XmlNamespaceManager(document.NameTable);
            xmlNameSpaceManger.AddNamespace("ns", xmlNameSpaceName);
            uint version = 0x00020000;
            // The same "v4" rule as the build-engine paths. A missing TargetFrameworkVersion
            // element keeps 0x00020000.
            XmlNode node = document.DocumentElement.SelectSingleNode("ns:PropertyGroup/ns:TargetFrameworkVersion", xmlNameSpaceManger);
            if (node != null)
            {
                string TargetFrameworkVersion = node.InnerText;
                if (TargetFrameworkVersion != null)
                {
                    if (TargetFrameworkVersion.Length > 2)
                    {
                        if (TargetFrameworkVersion[0] == 'v')
                        {
                            if (TargetFrameworkVersion[1] == '4')
                            {
                                version = 0x00040000;
                            }
                        }
                    }
                }
            }

            _referencedAssemblies.Add(new ProjectReference(AbstractBaseProject.MscorlibAssemblyName, version));
            if (this.Language.Equals(ProjectLanguage.VisualBasic))
            {
                _referencedAssemblies.Add(new ProjectReference(AbstractBaseProject.MsVBAssemblyName, version));                
            }
            XmlNodeList nodes = document.DocumentElement.SelectNodes("//ns:Reference[@Include]", xmlNameSpaceManger);
            if (nodes != null)
            {
                int nl = nodes.Count;
                for (int k = 0; k < nl; k++)
                {
                    ProjectReference baseReference = new ProjectReference(this, nodes[k]);
                    if (baseReference.ReferenceType.Equals(ReferenceType.Project))
                    {
                        // Only the first project reference with a given Name is kept. Assembly
                        // references are appended with no duplicate check.
                        if (!_referencedProjects.Contains(baseReference.Name))
                        {
                            _referencedProjects.Add(baseReference.Name, baseReference);
                        }
                    }
                    else
                    {
                        _referencedAssemblies.Add(baseReference);
                    }
                }
            }
            nodes = document.DocumentElement.SelectNodes("//ns:COMReference[@Include]", xmlNameSpaceManger);
            if (nodes != null)
            {
                int nl = nodes.Count;
                for (int k = 0; k < nl; k++)
                {
                    ProjectReference baseReference = new ProjectReference(this, nodes[k]);
                    if (baseReference.ReferenceType.Equals(ReferenceType.Project))
                    {
                        if (!_referencedProjects.Contains(baseReference.Name))
                        {
                            _referencedProjects.Add(baseReference.Name, baseReference);
                        }
                    }
                    else
                    {
                        _referencedAssemblies.Add(baseReference);
                    }
                }
            }
            nodes = document.DocumentElement.SelectNodes("//ns:ProjectReference[@Include]", xmlNameSpaceManger);
            if (nodes != null)
            {
                int nl = nodes.Count;
                for (int k = 0; k < nl; k++)
                {
                    ProjectReference baseReference = new ProjectReference(this, nodes[k]);
                    if (baseReference.ReferenceType.Equals(ReferenceType.Project))
                    {
                        if (!_referencedProjects.Contains(baseReference.Name))
                        {
                            _referencedProjects.Add(baseReference.Name, baseReference);
                        }
                    }
                    else
                    {
                        _referencedAssemblies.Add(baseReference);
                    }
                }
            }

            return;
        }

        /// <summary>
        /// Collects the Include attribute of every Import element that has one. Elements using a
        /// Project attribute are not matched. An attribute read that throws is logged and that
        /// element skipped.
        /// </summary>
        private void LoadImports(XmlDocument document)
        {

            string xmlNameSpace = document.DocumentElement.GetAttribute("xmlns");
            XmlNamespaceManager xmlNameSpaceManger = new XmlNamespaceManager(document.NameTable);
            xmlNameSpaceManger.AddNamespace("ns", xmlNameSpace);
            XmlNodeList import = document.DocumentElement.SelectNodes("//ns:Import[@Include]", xmlNameSpaceManger);
            if (import != null)
            {
                int n = import.Count;

                // The collection is sized to the match count, so an empty match leaves an empty,
                // non-null _imports.
                _imports = new CustomStringCollection(n);

                for (int i = 0; i < n; i++)
                {
                    string tmp = null;
                    try
                    {
                        tmp = import[i].Attributes["Include"].Value;
                    }
                    catch (Exception ex) {
                        ((IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService))).LogExceptionHandler(ex);
                        continue;
                    }
                    if (tmp != null)
                    {
                        _imports.Add(tmp);
                    }
                }
            }
            else
            {
                _imports = new CustomStringCollection();
            }
        }

        /// <summary>
        /// Adds one Configuration for each value the loader reports for Configuration. C++ projects
        /// are marked unsupported instead.
        /// </summary>
        private void LoadConfigurationsUsingMsBuild2015(MsBuildProjectHelper loader)
        {

            if (this.Language == ProjectLanguage.CPlusPlus)
            {
                _unsupported = true;
                return;
            }
            if (loader != null)
            {

                string[] items = loader.GetConditionedPropertyValueList("Configuration");
                if (items != null)
                {
                    int nl = items.Length;
                    for (int j = 0; j < nl; j++)
                    {
                        string name = items[j];
                        // The Configuration property is set on the shared loader before each
                        // Configuration is built from it. That order ties each new Configuration
                        // to the name just set, and the loader is left set to the last name in the
                        // list.
                        loader.SetPropertyValue("Configuration", name);
                        Configuration configuration = new Configuration(this.Language, loader, true);
                        int listIndex = _configurations.Add(configuration);
                    }
                }
            }
        }

        /// <summary>
        /// Build-engine counterpart of LoadConfigurationsUsingMsBuild2015. It uses
        /// GetConditionedPropertyValues and SetPropertyWithCondition, and passes false where the
        /// 2015 variant passes true to the Configuration constructor.
        /// </summary>
        private void LoadConfigurationsUsingMsBuild(MsBuildProjectHelper loader)
        {
            
            if (this.Language == ProjectLanguage.CPlusPlus)
            {
                _unsupported = true;
                return;
            }
            if (loader != null)
            {

                string[] items = loader.GetConditionedPropertyValues("Configuration");
                if (items != null)
                {
                    int nl = items.Length;
                    for (int j = 0; j < nl; j++)
                    {
                        string name = items[j];
                        loader.SetPropertyWithCondition("Configuration", name);
                        Configuration configuration = new Configuration(this.Language, loader, false);
                        int listIndex = _configurations.Add(configuration);
                    }
                }
            }
        }

        /// <summary>
        /// Depth-first walk over a folder. All files of a directory are passed to LoadingFile
        /// before its subdirectories are descended into, one recursive call per subdirectory. A
        /// null listing from FileUtilityService simply skips that level.
        /// </summary>
        private void LoadingFileFinder(string filename)
        {
            string[] files = FileUtilityService.DirectoryGetFiles(filename);
            string[] directories;
            if(files != null)
            {
                int nl = files.Length;
                for (int i = 0; i < nl; i++)
                {
                    this.LoadingFile(files[i]); 
                }
            }
            directories = FileUtilityService.DirectoryGetDirectories(filename);
            if(directories != null)
            {
                int nl = directories.Length;
                for (int i = 0; i < nl; i++)
                {
                    string fullpath = directories[i];
                    LoadingFileFinder(fullpath);
                }    
            }
            return;
        }

        /// <summary>
        /// Adds one file if the project service supports it, keyed by full path, with the bare file
        /// name as the short name. A path already present is not added again.
        /// </summary>
        private void LoadingFile(string fullName)
        {
            MsBuildProject p = this;
            if (((IProjectService)ServiceManager.Services.GetService(typeof(IProjectService))).IsSupportedProjectFile(fullName))
            {
                string pjbase = Path.GetFileName(fullName);
                // The first .vb file found switches a project still marked CSharp to VisualBasic,
                // but only when this object is a MutableLanguageAddInProject. Later loaders then
                // treat the site as VB.
                if (Path.GetExtension(pjbase).ToLower() == ".vb")
                {
                    if (Language == ProjectLanguage.CSharp && p is MutableLanguageAddInProject)
                    {
                        (p as MutableLanguageAddInProject).SetLanguage(ProjectLanguage.VisualBasic);
                    }
                }
                ProjectFile projectFile1 = new ProjectFile(this, pjbase, fullName);
                if (!_projectFiles.Contains(projectFile1.FullName))
                {
                    _projectFiles.Add(projectFile1.FullName, projectFile1, true);
                }
            }
            return;
        }

        /// <summary>
        /// Replaces _referencedAssemblies with a fixed set at version 0x00020000. The set is
        /// mscorlib, the VB runtime for VisualBasic projects, and fourteen System framework
        /// assemblies. It then appends one ProjectReference for each add element under
        /// system.web/compilation/assemblies in web.config.
        /// </summary>
        private void LoadWebSiteReferencesVS2005(XmlDocument document)
        {
            this._referencedAssemblies = new ProjectReferencesArray();
            this._referencedAssemblies.Add(new ProjectReference(AbstractBaseProject.MscorlibAssemblyName, 0x00020000));
            if (this.Language.Equals(ProjectLanguage.VisualBasic))
            {
                this._referencedAssemblies.Add(new ProjectReference(AbstractBaseProject.MsVBAssemblyName, 0x00020000));
            }
                this._referencedAssemblies.Add(new ProjectReference("System", 0x00020000));
                this._referencedAssemblies.Add(new ProjectReference("System.Configuration", 0x00020000));
                this._referencedAssemblies.Add(new ProjectReference("System.Data", 0x00020000));
                this._referencedAssemblies.Add(new ProjectReference("System.Drawing", 0x00020000));
                this._referencedAssemblies.Add(new ProjectReference("System.EnterpriseServices", 0x00020000));
                this._referencedAssemblies.Add(new ProjectReference("System.IdentityModel", 0x00020000));
                this._referencedAssemblies.Add(new ProjectReference("System.Runtime.Serialization", 0x00020000));
                this._referencedAssemblies.Add(new ProjectReference("System.ServiceModel", 0x00020000));
                this._referencedAssemblies.Add(new ProjectReference("System.ServiceModel.Web", 0x00020000));
                this._referencedAssemblies.Add(new ProjectReference("System.Web", 0x00020000));
                this._referencedAssemblies.Add(new ProjectReference("System.Web.Services", 0x00020000));
                this._referencedAssemblies.Add(new ProjectReference("System.Web.Mobile", 0x00020000));
                this._referencedAssemblies.Add(new ProjectReference("System.WorkflowServices", 0x00020000));
                this._referencedAssemblies.Add(new ProjectReference("System.Xml", 0x00020000));
                // add references from <assemblies>...</assemblies> section
                if (document.DocumentElement != null)
                {
                    XmlNamespaceManager nsmgr = null;
                    // XmlElement.GetAttribute returns an empty string when web.config declares no
                    // xmlns. PrepareXPath receives the manager built from that value together with
                    // the unprefixed path.
                    string xmlNameSpaceName = document.DocumentElement.GetAttribute("xmlns");

                    if (xmlNameSpaceName != null)
                    {
                        nsmgr = new XmlNamespaceManager(document.NameTable);
                        nsmgr.AddNamespace("ns", xmlNameSpaceName);
                    }

                    XmlNodeList webSiteReferences = document.SelectNodes(AbstractBaseProject.PrepareXPath(nsmgr, "system.web/compilation/assemblies/add"), nsmgr);
                    if (webSiteReferences != null)
                    {
                        int nl = webSiteReferences.Count;
                        for (int i = 0; i < nl; i++)
                        {
                            XmlNode addNode = webSiteReferences[i];
                            this._referencedAssemblies.Add(new ProjectReference(this, addNode));
                        }
                    }
                }
        }

        /// <summary>
        /// Appends a ProjectReference for every .dll directly inside the site's Bin folder. It must
        /// run after the XmlDocument overload, which creates the array this one appends to.
        /// </summary>
        private void LoadWebSiteReferencesVS2005(string  basePath)
        {
            // add references from bin folder
            string binFolder = Path.Combine(basePath, "Bin");
            if (Directory.Exists(binFolder))
            {
            // All files in bin folder
                string[] assemblies = FileUtilityService.DirectoryGetFiles(binFolder, "*.dll");
                if(assemblies != null)
                {
                    int nl = assemblies.Length;
                for (int i = 0; i < nl; i++)
                {
                     this._referencedAssemblies.Add(new ProjectReference(this, assemblies[i]));
                    }
                }
            }
        }

        private void LoadWebSiteRefVersionsVS05(XmlDocument Document)
        {
        }

        /// <summary>
        /// Web sites are always given the Library output type. The document argument is not read.
        /// </summary>
        private void LoadWebSiteOutputType(XmlDocument Document)
        {
            _outputType = ProjectOutputType.Library;
        }

        /// <summary>
        /// Reads project properties through the build engine's final values. Each group sits in its
        /// own try, so one failing read does not stop the others. After the try, an empty or
        /// whitespace root namespace falls back to the parser's global namespace. For C# this is
        /// always the case, because RootNamespace is stored in _rootNamespaceSymbol instead.
        /// </summary>
        private void LoadProjectPropertiesUsingMsBuild(MsBuildProjectHelper loader)
        {
              
            try
            {
                if (this.Language == ProjectLanguage.VisualBasic)
                {
                    if (loader != null)
                    {
                        this._rootNamespace = loader.GetFinalPropertyValue("RootNamespace");
                    }
                }
                else if (this.Language == ProjectLanguage.CSharp && loader != null)
                {
                    this._rootNamespaceSymbol = loader.GetFinalPropertyValue("RootNamespace");
                }
            }
            catch
            {

            }
            if (this._rootNamespace == null || this._rootNamespace.Trim().Length == 0)
            {
                IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
                this._rootNamespace = parserService.GlobalNamespace;
            }
            try
            {
                if (loader != null)
                {
                    // A throwing read uses the project Name, while a null loader leaves
                    // _assemblyName unchanged.
                    this._assemblyName = loader.GetFinalPropertyValue("AssemblyName");
                }
            }
            catch
            {
                _assemblyName = this.Name;
            }
            try
            {                
                if (loader != null)
                {
                    string outputType = loader.GetFinalPropertyValue("OutputType");
                    // A null OutputType reaches the default case and gives Unknown. Only an
                    // exception gives Library.
                    switch (outputType)
                    {
                        case "Library":
                            _outputType = ProjectOutputType.Library;
                            break;
                        case "WinExe":
                            _outputType = ProjectOutputType.WinExe;
                            break;
                        case "Exe":
                            _outputType = ProjectOutputType.Exe;
                            break;
                        default:
                            _outputType = ProjectOutputType.Unknown;
                            break;
                    }
                }
            }
            catch
            {
                _outputType = ProjectOutputType.Library;
            }
            if (this.Language == ProjectLanguage.VisualBasic)
            {
                try
                {
                    if (loader != null)
                    {
                        this._optionCompare = loader.GetFinalPropertyValue("OptionCompare");
                    }
                }
                catch
                {
                }
                try
                {
                    if (loader != null)
                    {
                        this._optionExplicit = loader.GetFinalPropertyValue("OptionExplicit");
                    }
                }
                catch
                {
                }
                try
                {
                    if (loader != null)
                    {
                        this._optionStrict = loader.GetFinalPropertyValue("OptionStrict");
                    }
                }
                catch
                {
                }
                try
                {
                    if (loader != null)
                    {
                        this._optionInfer = loader.GetFinalPropertyValue("OptionInfer");
                    }
                }
                catch
                {
                }
            }
            try
            {
                // Only the exact string "v4.5" changes Constants.Version here, to "11.0". "v4.5.1"
                // and other values leave the ToolsVersion-based value in place. With a null
                // loader, this call throws and the catch logs it, leaving the five fields below
                // unchanged.
                string TargetFrameworkVersion = loader.GetEvaluatedPropertyValue("TargetFrameworkVersion");
                if(TargetFrameworkVersion != null)
                {
                    if (TargetFrameworkVersion == "v4.5")
                    {

                        TalreLio.Core.Constants.Version = "11.0";

                    }
                }
                _assemblyOriginatorKeyFile = loader.GetEvaluatedPropertyValue("AssemblyOriginatorKeyFile");
                // The key file path, null included, is written to the log each time properties
                // load.
                UnhandledExceptionManager.LogHandler("_assemblyOriginatorKeyFile = " + _assemblyOriginatorKeyFile);
                _signAssembly = loader.GetEvaluatedPropertyValue("SignAssembly");
                _documentationFile = loader.GetEvaluatedPropertyValue("DocumentationFile");
                _startupObject = loader.GetEvaluatedPropertyValue("StartupObject");
            }
            catch (Exception ex)
            {
                ((IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService))).LogExceptionHandler(ex);
            }
        }

        /// <summary>
        /// Same flow as LoadProjectPropertiesUsingMsBuild, but every value comes from
        /// GetCachedPropertyValue, and the framework check maps more versions.
        /// </summary>
        private void LoadProjectPropertiesUsingMsBuild2015(MsBuildProjectHelper loader)
        {

            try
            {
                if (this.Language == ProjectLanguage.VisualBasic)
                {
                    if (loader != null)
                    {
                        this._rootNamespace = loader.GetCachedPropertyValue("RootNamespace");
                    }
                }
                else if (this.Language == ProjectLanguage.CSharp && loader != null)
                {
                    this._rootNamespaceSymbol = loader.GetCachedPropertyValue("RootNamespace");
                }
            }
            catch
            {

            }
            if (this._rootNamespace == null || this._rootNamespace.Trim().Length == 0)
            {
                IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
                this._rootNamespace = parserService.GlobalNamespace;
            }
            try
            {
                if (loader != null)
                {
                    this._assemblyName = loader.GetCachedPropertyValue("AssemblyName");
                }
            }
            catch
            {
                _assemblyName = this.Name;
            }
            try
            {
                if (loader != null)
                {
                    string outputType = loader.GetCachedPropertyValue("OutputType");
                    switch (outputType)
                    {
                        case "Library":
                            _outputType = ProjectOutputType.Library;
                            break;
                        case "WinExe":
                            _outputType = ProjectOutputType.WinExe;
                            break;
                        case "Exe":
                            _outputType = ProjectOutputType.Exe;
                            break;
                        default:
                            _outputType = ProjectOutputType.Unknown;
                            break;
                    }
                }
            }
            catch
            {
                _outputType = ProjectOutputType.Library;
            }
            if (this.Language == ProjectLanguage.VisualBasic)
            {
                try
                {
                    if (loader != null)
                    {
                        this._optionCompare = loader.GetCachedPropertyValue("OptionCompare");
                    }
                }
                catch
                {
                }
                try
                {
                    if (loader != null)
                    {
                        this._optionExplicit = loader.GetCachedPropertyValue("OptionExplicit");
                    }
                }
                catch
                {
                }
                try
                {
                    if (loader != null)
                    {
                        this._optionStrict = loader.GetCachedPropertyValue("OptionStrict");
                    }
                }
                catch
                {
                }
                try
                {
                    if (loader != null)
                    {
                        this._optionInfer = loader.GetCachedPropertyValue("OptionInfer");
                    }
                }
                catch
                {
                }
            }
            try
            {
                // Exact matches only. "v4.7.2" gives "16.0", "v4.5.5" gives "15.0", "v4.5.2" gives
                // "14.0", "v4.5.1" gives "12.0" and "v4.5" gives "11.0". Any other value, for
                // example "v4.6", keeps what the earlier ToolsVersion step set.
                string TargetFrameworkVersion = loader.GetCachedPropertyValue("TargetFrameworkVersion");
                if (TargetFrameworkVersion != null)
                {
                    if (TargetFrameworkVersion == "v4.7.2")
                    {
                        TalreLio.Core.Constants.Version = "16.0";
                    }
                    else if (TargetFrameworkVersion == "v4.5.5")
                    {
                        TalreLio.Core.Constants.Version = "15.0";
                    }
                    else if (TargetFrameworkVersion == "v4.5.2")
                    {
                        TalreLio.Core.Constants.Version = "14.0";
                    }
                    else if (TargetFrameworkVersion == "v4.5.1")
                    {
                        TalreLio.Core.Constants.Version = "12.0";
                    }
                    else if (TargetFrameworkVersion == "v4.5")
                    {
                        TalreLio.Core.Constants.Version = "11.0";
                    }
                }
                // These reads share the try with the version check, so an exception in any of them
                // skips the rest of the block and is logged.
                _assemblyOriginatorKeyFile = loader.GetCachedPropertyValue("AssemblyOriginatorKeyFile");
                UnhandledExceptionManager.LogHandler("_assemblyOriginatorKeyFile = " + _assemblyOriginatorKeyFile);
                _signAssembly = loader.GetCachedPropertyValue("SignAssembly");
                _documentationFile = loader.GetCachedPropertyValue("DocumentationFile");
                _startupObject = loader.GetCachedPropertyValue("StartupObject");
            }
            catch (Exception ex)
            {
                ((IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService))).LogExceptionHandler(ex);
            }
        }

        /// <summary>
        /// Adds each non-empty Compile, Content, Page or ApplicationDefinition Include (the items the
        /// build engine path takes) that the project service supports, resolved against
        /// the project folder and stored once by full name. The relative Include is kept as the
        /// file's short name.
        /// </summary>
        private void LoadFilesList(XmlDocument document)
        {
            string xmlNameSpaceName = document.DocumentElement.GetAttribute("xmlns");
            XmlNamespaceManager xmlNameSpaceManger = new XmlNamespaceManager(document.NameTable);
            xmlNameSpaceManger.AddNamespace("ns", xmlNameSpaceName);
            XmlNodeList compiles = document.DocumentElement.SelectNodes("//ns:Compile[@Include] | //ns:Content[@Include] | //ns:Page[@Include] | //ns:ApplicationDefinition[@Include]", xmlNameSpaceManger);
            if(compiles != null)
            {
                int nl = compiles.Count;
                for (int i = 0; i < nl; i++)
                {
                     XmlAttribute xa = compiles[i].Attributes["Include"];
                    if (xa != null)
                    {
                        string xt = xa.InnerText;
                        if(xt != null)
                        {                            
                            if(xt.Length > 0)
                            {
                                // The Include text is resolved against the project folder, for
                                // example "Forms\Main.cs" under the project's _baseDirectory. The
                                // unresolved text is passed on as the file's short name.
                                string Filepath = FileUtilityService.RelativeToAbsolutePath(this._baseDirectory, xt);
                                if (((IProjectService)ServiceManager.Services.GetService(typeof(IProjectService))).IsSupportedProjectFile(Filepath))
                                {
                                    ProjectFile projectFile = new ProjectFile(this, xt, Filepath);
                                    if (!_projectFiles.Contains(projectFile.FullName))
                                    {
                                        _projectFiles.Add(projectFile.FullName, projectFile, true);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // Reached only when SelectNodes returns null. An empty match list leaves
                // _unsupported as it was.
                this._unsupported = true;
            }
        }

        /// <summary>
        /// Each PropertyGroup that has a Condition attribute, at any depth, becomes one
        /// Configuration in document order. Groups without a condition are not used. C++ projects
        /// are marked unsupported before any node is read.
        /// </summary>
        private void LoadConfigurations(XmlDocument document)
        {
            
         string xmlNameSpaceName = document.DocumentElement.GetAttribute("xmlns");
         XmlNamespaceManager xmlNameSpaceManger = new XmlNamespaceManager(document.NameTable);
         xmlNameSpaceManger.AddNamespace("ns", xmlNameSpaceName);
            if (this.Language == ProjectLanguage.CPlusPlus)
            {
                this._unsupported = true;
                return;
            }
            
            XmlNodeList configurationNodes = document.DocumentElement.SelectNodes("//ns:PropertyGroup[@Condition]", xmlNameSpaceManger);

            if (configurationNodes != null)
            {
                
                foreach (XmlNode node in configurationNodes)
                {
                    Configuration configuration = new Configuration(Language,
                        node);
                    int i = _configurations.Add(configuration);
                }
            }
            else
            {
                this._unsupported = true;
            }
        }
       
        /// <summary>
        /// Returns the parsed project, or null with _unsupported set when the file is missing or
        /// any step throws. For a path containing a localhost URL, it first maps the web path to a
        /// physical path through the registry. On success it updates _baseDirectory and _fileName
        /// to that mapped path.
        /// </summary>
        private XmlDocument LoadDocument(string filename)
        {
            XmlDocument Document = new XmlDocument();
            // As with web.config, external DTDs and entities are not resolved.
            Document.XmlResolver = null;
            try
            {
                // vaguely possible that this is an unopened web project 
                // AND our doc comment will fail to magically fill in
                // these files..
                if (filename.ToUpper().Contains("HTTP://LOCALHOST"))
                {
                    string subfilename = filename.Substring("HTTP://LOCALHOST".Length);
                    subfilename = subfilename.Substring(0, subfilename.IndexOf("/", 1));

                    // The rest of the URL after the virtual root becomes a relative file path. In
                    // the example, "/App.csproj" becomes "\App.csproj" on Windows.
                    string pathFromWeb = filename.Substring("HTTP://LOCALHOST".Length + subfilename.Length).Replace(System.IO.Path.AltDirectorySeparatorChar, System.IO.Path.DirectorySeparatorChar);

                    // get the physical directory from IIS metabase
                    RegistryKey vs = Registry.LocalMachine.OpenSubKey(
                        "System\\CurrentControlSet\\Services\\W3SVC\\Parameters\\Virtual Roots", false);

                    if (vs != null)
                    {
                        // The registry value named after the virtual root, such as "/Site", is
                        // read with an empty string as the default. Its text up to the first comma
                        // is taken as the physical folder. A value without a comma makes Substring
                        // throw, which ends in the catch.
                        string physicalPath =
                            (string)vs.GetValue(subfilename
                                , string.Empty);
                        if (physicalPath != null &&
                            physicalPath.Length > 0)
                        {
                            // The folder and the relative part are joined by plain concatenation.
                            // For example, a value of "C:\sites\Site,..." gives
                            // "C:\sites\Site\App.csproj".
                            filename = string.Concat(physicalPath.Substring(0,
                                physicalPath.IndexOf(",")), pathFromWeb);
                            // so now all we do is set the full filename
                            this._baseDirectory = Path.GetDirectoryName(filename);
                            this._fileName = filename;
                        }
                    }
                }
                // Both an existing-file check and a failed Load mark the project unsupported. The
                // two cases look the same to the caller.
                if (File.Exists(filename))
                {
                    Document.Load(filename);
                }
                else
                {
                    this._unsupported = true;
                    return null;
                }
            }
            catch (Exception)
            {
                // we don't really care why this baby failed.. 
                this._unsupported = true;
                return null;
            }
            return Document;
        }

        /// <summary>
        /// Parses the file only to apply the ToolsVersion rule. A load error is logged and leaves
        /// Constants.Version unchanged.
        /// </summary>
        private void LoadMsBuildProject(string filename)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(filename);
                LoadMsBuildProject(doc);
            }
            catch (Exception ex)
            {
                UnhandledExceptionManager.LogExceptionHandler(ex);
            }
        }

        /// <summary>
        /// Sets the global Constants.Version from the root's ToolsVersion attribute. With "4.0" it
        /// keeps a current version of 11, 12, 14, 15, 16 or 17 and otherwise sets "12.0", so a
        /// current value of 10 becomes "12.0". "3.5" gives "9.0". A missing attribute reads as an
        /// empty string and gives "8.0". Any other value leaves Constants.Version unchanged.
        /// </summary>
        private void LoadMsBuildProject(XmlDocument document)
        {
            try
            {
                
                string toolsVersion = document.DocumentElement.GetAttribute("ToolsVersion");
                if (toolsVersion != null)
                {
                    switch (toolsVersion)
                    {
                        case "4.0":
                            int CurrentDotNetVersion = TalreLio.Core.Constants.VersionAsInt;
                            if(CurrentDotNetVersion == 11 || CurrentDotNetVersion == 12 ||  
                                CurrentDotNetVersion == 14 || CurrentDotNetVersion == 15 || 
                                CurrentDotNetVersion == 16 || CurrentDotNetVersion == 17)
                            {
                                //no change visual studio version
                            }
                            else
                            {
                                TalreLio.Core.Constants.Version = "12.0";
                            }
                            break;
                        case "3.5":
                            TalreLio.Core.Constants.Version = "9.0";
                            break;
                        case "":
                            TalreLio.Core.Constants.Version = "8.0";
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                UnhandledExceptionManager.LogExceptionHandler(ex);
            }
        }
    }
}
