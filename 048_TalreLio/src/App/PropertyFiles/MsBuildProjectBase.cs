/*
 * Fills a project model from either an MSBuild project file or a web site folder. LoadProject is
 * the entry point: a folder goes to LoadWebSite, which collects code files recursively and reads
 * web.config for references, while a file goes through LoadToolsVersion and then LoadMSBuild.
 * LoadMSBuild first tries MsBuildProjectHelper with Initialize, retries with the helper's
 * LoadProject call when that throws TargetInvocationException, and parses the XML directly when
 * the first attempt throws anything else or the retry fails. Each path fills the same inherited
 * fields for properties, configurations, imports, references and files. The tools version and
 * target framework also set the shared Constants.Version, and GetProperty reads the loaded values
 * back by name.
 */
using System;
using System.IO;
using System.Xml;
using Microsoft.Win32;
using TalreLio.Core;
using TalreLio.Core.Services;
using TalreLio.Core.Project;
using TalreLio.Core.ExceptionHandling;
using TalreLio.CodeObjectModel.Reflection;

namespace App.PropertyFiles
{
    /// <summary>
    /// Base class for projects loaded from MSBuild project files or web site folders.
    /// </summary>
    internal abstract class MsBuildProjectBase : AbstractBaseProject
    {
        #region Backing Fields
        /// <summary>
        /// The MSBuild project file namespace.
        /// </summary>
        private const string MsBuildNamespace = "http://schemas.microsoft.com/developer/msbuild/2003";

        /// <summary>
        /// Backing field for the RootNamespace property of C# projects.
        /// </summary>
        private string rootNamespace;

        /// <summary>
        /// Backing field for the OptionCompare property.
        /// </summary>
        private string optionCompare = "Binary";

        /// <summary>
        /// Backing field for the OptionExplicit property.
        /// </summary>
        private string optionExplicit = "On";

        /// <summary>
        /// Backing field for the OptionStrict property.
        /// </summary>
        private string optionStrict = "Off";

        /// <summary>
        /// Backing field for the OptionInfer property.
        /// </summary>
        private string optionInfer = "Off";
        #endregion

        #region Constructors
        /// <summary>
        /// Creates a new instance of the MsBuildProjectBase class.
        /// </summary>
        protected MsBuildProjectBase()
        {
        }
        #endregion

        #region Initialization Methods
        /// <summary>
        /// Loads a project file or a web site folder.
        /// </summary>
        /// <param name="fileName">
        /// The project file or web site folder being loaded.
        /// </param>
        /// <param name="projectGuid">
        /// The project guid of the instance being created.
        /// </param>
        /// <param name="configurationName">
        /// The name of the configuration to make active.
        /// </param>
        public void LoadProject(string fileName, string projectGuid, string configurationName)
        {
            // Path.GetDirectoryName returns null for a null name and for a root path, so
            // _baseDirectory can be null here; LoadXmlDocument may later replace both it and
            // _fileName when a local web address maps to a physical folder.
            this._baseDirectory = Path.GetDirectoryName(fileName);
            this._fileName = fileName;
            this._projectGuid = projectGuid;

            // An exception from either load path is handed to the handled-exception service
            // instead of reaching the caller, and fields already set before the failure keep their
            // values, so the project can be left partly filled.
            try
            {
                // A null or empty name skips the folder test and goes straight to the project-file
                // path.
                if (fileName != null)
                {
                    if (fileName.Length > 0)
                    {
                        // An existing directory is treated as a web site folder; anything else,
                        // including a path that does not exist, is treated as a project file.
                        if (Directory.Exists(fileName))
                        {
                            this.LoadWebSite(fileName);
                            // Returning here skips LoadToolsVersion and LoadMSBuild, so a web site
                            // never sets Constants.Version from a ToolsVersion attribute and never
                            // selects an active configuration from configurationName.
                            return;
                        }
                    }
                }

                // The ToolsVersion is read first from a separate parse of the file;
                // LoadProperties13 and LoadProperties15 run later and can overwrite
                // Constants.Version from TargetFrameworkVersion, so for a matching framework
                // string that value wins.
                this.LoadToolsVersion(fileName);
                this.LoadMSBuild(fileName, configurationName);
            }
            catch (Exception ex)
            {
                // The service is looked up only when needed and cast with as, so the handler call
                // relies on IHandledExceptionService being registered.
                IHandledExceptionService handledExceptionService = ServiceManager.Services.GetService(typeof(IHandledExceptionService)) as IHandledExceptionService;
                handledExceptionService.HandledExceptionHandler(ex);
            }
        }
        #endregion

        #region Base Class Overrides
        /// <summary>
        /// Returns a value for the specified property.
        /// </summary>
        /// <param name="propertyName">
        /// The property being requested.
        /// </param>
        /// <returns>
        /// The property value associated with the specified property name.
        /// </returns>
        public override object GetProperty(string propertyName)
        {
            // Each name maps to a field filled by the load methods; an unknown name, or
            // RootNamespace for a language other than Visual Basic or C#, falls through to return
            // null.
            switch (propertyName)
            {
                case "AssemblyName": return this._assemblyName;
                case "RootNamespace":
                    {
                        // Visual Basic and C# keep their root namespace in separate fields: the
                        // inherited _rootNamespace for Visual Basic and the private rootNamespace
                        // for C#. Every load path writes the field matching Language, so a change
                        // to one path must keep this split.
                        if (Language == ProjectLanguage.VisualBasic)
                            return this._rootNamespace;
                        else if (Language == ProjectLanguage.CSharp)
                            return this.rootNamespace;
                        break;
                    }
                // The four Option values are read from the project only for Visual Basic; for
                // other languages these cases return the field defaults Binary, On, Off and Off.
                case "OptionCompare": return this.optionCompare;
                case "OptionExplicit": return this.optionExplicit;
                case "OptionStrict": return this.optionStrict;
                case "OptionInfer": return this.optionInfer;
            }
            return null;
        }
        #endregion

        #region Load Methods
        /// <summary>
        /// Loads a web site folder and its web.config file.
        /// </summary>
        /// <param name="fileName">
        /// The web site folder being loaded.
        /// </param>
        private void LoadWebSite(string fileName)
        {
            // Code files are collected before web.config is read, so a site without web.config
            // still gets its files, though none of the reference or output-type steps below run.
            // Collecting first also lets LoadCodeFile switch a WebSiteAdapter to Visual Basic
            // before LoadWebSiteReferencesVS2005 checks Language for the Visual Basic runtime
            // reference.
            this.LoadCodeFiles(fileName);
            string configFileName = Path.Combine(fileName, "web.config");
            if (File.Exists(configFileName))
            {
                XmlDocument configXmlDocument = new XmlDocument();
                // Setting XmlResolver to null stops the document from resolving external resources
                // such as DTDs while loading.
                configXmlDocument.XmlResolver = null;
                // A malformed web.config throws here, and the exception reaches the catch in
                // LoadProject after the code files have already been added.
                configXmlDocument.Load(configFileName);

                if (configXmlDocument != null)
                {
                    this.LoadWebSiteOutputType(configXmlDocument);
                    this.LoadWebSiteImportsVS2005(configXmlDocument);
                    this.LoadWebSiteReferencesVS2005(configXmlDocument);
                    // Runs after LoadWebSiteReferencesVS2005 because it appends to the list that
                    // method creates; called earlier, its entries would be dropped when that
                    // method assigns a new list.
                    this.LoadWebSiteReferencesBin(fileName);
                    this.LoadWebSiteTagPrefixes(configXmlDocument);
                }
            }
        }

        /// <summary>
        /// Loads a project file using the MsBuild engine,
        /// falling back to the XmlDocument engine.
        /// </summary>
        /// <param name="fileName">
        /// The file name being loaded.
        /// </param>
        /// <param name="configurationName">
        /// The name of the configuration to make active.
        /// </param>
        private void LoadMSBuild(string fileName, string configurationName)
        {
            // The two flags decide which of the three branches after the try runs:
            // loadedWithMsBuilder15 starts true and is cleared by either catch, while
            // loadedWithMsBuilder13 becomes true only when the retry completes.
            MsBuildProjectHelper engine = null;
            bool loadedWithMsBuilder15 = true, loadedWithMsBuilder13 = false;
            try
            {
                // If construction or Initialize throws TargetInvocationException, the first catch
                // retries with a fresh helper; any other exception goes to the general catch and
                // leads to the XML fallback.
                engine = new MsBuildProjectHelper(fileName);
                if (engine != null)
                    engine.Initialize(this);
            }
            catch (System.Reflection.TargetInvocationException)
            {
                // This clause sits before the general Exception clause because C# picks the first
                // matching catch, and TargetInvocationException is itself an Exception.
                loadedWithMsBuilder15 = false;
                try
                {
                    engine = new MsBuildProjectHelper(fileName);
                    if (engine != null)
                    {
                        // The retry calls LoadProject instead of Initialize; its results are later
                        // read through the cached and unevaluated accessors used by the methods
                        // ending in 13.
                        engine.LoadProject(this);
                        loadedWithMsBuilder13 = true;
                    }
                }
                catch (Exception ex)
                {
                    // A failure in the retry is logged and leaves both flags false, so the XML
                    // parser reads the file instead.
                    loadedWithMsBuilder13 = false;
                    UnhandledExceptionManager.LogExceptionHandler("LoadProject using MsBuilder 2015 error: ",
                        ex);
                }
            }
            catch (Exception ex)
            {
                // The inner exception message is appended so that a wrapped cause is also visible
                // in the log line; afterwards the XML fallback runs.
                loadedWithMsBuilder15 = false;
                string message = ex.Message;
                if (ex.InnerException != null)
                    message = message + ", Inner Error: " + ex.InnerException.Message;

                IHandledExceptionService handledExceptionService = ServiceManager.Services.GetService(typeof(IHandledExceptionService)) as IHandledExceptionService;
                handledExceptionService.LogHandler("LoadProject using MsBuilder error: " + message);
            }

            // The first branch uses evaluated engine values, the second cached and unevaluated
            // values, and the last the raw XML; each fills properties, configurations, imports,
            // references and files in that same order.
            if (loadedWithMsBuilder15)
            {
                this.LoadProperties15(engine);
                this.LoadConfigurations15(engine);

                // _imports is replaced with a new collection rather than cleared, and the engine
                // fills the new one.
                this._imports = new CustomStringCollection();
                engine.GetImports(this._imports);

                this.LoadProjectReferences(engine);
                // Files go into the existing _projectFiles collection, which is added to here
                // rather than replaced.
                engine.LoadProjectFiles(this, this._projectFiles);
            }
            else if (loadedWithMsBuilder13)
            {
                this.LoadProperties13(engine);
                this.LoadConfigurations13(engine);

                this._imports = new CustomStringCollection();
                engine.GetUnevaluatedImports(this._imports);

                this.LoadProjectReferences13(engine);
                engine.LoadProjectFilesIgnoringCondition(this, this._projectFiles);
            }
            else
            {
                // LoadXmlDocument returns null and marks the project unsupported when the file is
                // missing or cannot be parsed, in which case none of the XML readers run.
                XmlDocument xmlDocument = this.LoadXmlDocument(fileName);
                if (xmlDocument != null)
                {
                    // These readers share one document, but each builds its own
                    // XmlNamespaceManager from the root xmlns attribute.
                    this.LoadAssemblyNameRootNamespace(xmlDocument);
                    this.LoadConfigurations(xmlDocument);
                    this.LoadImports(xmlDocument);
                    this.LoadProjectReferences(xmlDocument);
                    this.LoadProjectFiles(xmlDocument);
                }
            }

            // Matching is case-insensitive and the loop does not stop at the first hit, so when
            // two configuration names differ only in case the later one becomes active; with no
            // match, or an empty name, _activeConfiguration keeps its previous value.
            if (configurationName != null)
            {
                if (configurationName.Length > 0 && this._configurations != null)
                {
                    // index holds the count read once before the loop starts, so the bound is
                    // fixed for the whole loop.
                    for (int index = this._configurations.Count, i = 0; i < index; i++)
                    {
                        IConfiguration configuration = (IConfiguration)this._configurations[i];
                        if (string.Compare(configuration.Name, configurationName, StringComparison.OrdinalIgnoreCase) == 0)
                            this._activeConfiguration = configuration;
                    }
                }
            }
        }

        /// <summary>
        /// Builds the reference list for the evaluated-engine path: a new _referencedAssemblies
        /// starts with mscorlib and, for Visual Basic, the Visual Basic runtime, then the engine
        /// adds Reference, ProjectReference and COMReference items, sending project references to
        /// _referencedProjects.
        /// </summary>
        private void LoadProjectReferences(MsBuildProjectHelper engine)
        {
            this._referencedAssemblies = new ProjectReferencesArray();
            uint framework_version = 131072u; // .NETFramework 2.0

            string framework_version_txt = engine.GetFinalPropertyValue("TargetFrameworkVersion");
            // The default is the value the code marks as .NET Framework 2.0; only a
            // TargetFrameworkVersion longer than two characters that starts with v4 switches to
            // the 4.0 value. For example v4.0 and v4.5 give 4.0, v3.5 keeps 2.0, and a bare v4
            // keeps 2.0 because its length is only 2.
            if (framework_version_txt != null)
                if (framework_version_txt.Length > 2)
                    if (framework_version_txt[0] == 'v')
                        if (framework_version_txt[1] == '4')
                            framework_version = 262144u; // .NETFramework 4.0

            // The implicit core references are added before any project items, so they take the
            // first positions in the list.
            this._referencedAssemblies.Add(new ProjectReference(
                MscorlibAssemblyName, framework_version));
            if (this.Language == ProjectLanguage.VisualBasic)
            {
                this._referencedAssemblies.Add(new ProjectReference(
                    MsVBAssemblyName, framework_version));
            }

            // The three item types are passed in the order Reference, ProjectReference,
            // COMReference; _referencedProjects is used as it stands and is not recreated here.
            engine.AddProjectReferences(this, this._referencedAssemblies,
                this._referencedProjects, "Reference");

            engine.AddProjectReferences(this, this._referencedAssemblies,
                this._referencedProjects, "ProjectReference");

            engine.AddProjectReferences(this, this._referencedAssemblies,
                this._referencedProjects, "COMReference");
        }

        /// <summary>
        /// Counterpart of the method above for the retry engine path: the same implicit references
        /// and framework test, but the framework comes from the cached property and items are added
        /// through AddProjectReferencesFromItems.
        /// </summary>
        private void LoadProjectReferences13(MsBuildProjectHelper engine)
        {
            this._referencedAssemblies = new ProjectReferencesArray();
            uint framework_version = 131072u; // .NETFramework 2.0

            string framework_version_txt = engine.GetCachedProperty("TargetFrameworkVersion");
            if (framework_version_txt != null)
                if (framework_version_txt.Length > 2)
                    if (framework_version_txt[0] == 'v')
                        if (framework_version_txt[1] == '4')
                            framework_version = 262144u; // .NETFramework 4.0

            this._referencedAssemblies.Add(new ProjectReference(
                MscorlibAssemblyName, framework_version));
            if (this.Language == ProjectLanguage.VisualBasic)
            {
                this._referencedAssemblies.Add(new ProjectReference(
                    MsVBAssemblyName, framework_version));
            }

            engine.AddProjectReferencesFromItems(this, this._referencedAssemblies,
                this._referencedProjects, "Reference");

            engine.AddProjectReferencesFromItems(this, this._referencedAssemblies,
                this._referencedProjects, "ProjectReference");

            engine.AddProjectReferencesFromItems(this, this._referencedAssemblies,
                this._referencedProjects, "COMReference");
        }

        /// <summary>
        /// Counterpart for the XML path: references are read straight from the document instead of
        /// through an engine, handling Reference, COMReference and ProjectReference elements in
        /// that order.
        /// </summary>
        private void LoadProjectReferences(XmlDocument xmlDocument)
        {
            this._referencedAssemblies = new ProjectReferencesArray();

            // The prefix ns is bound to whatever namespace the root declares, because XPath needs
            // a prefix to match elements in a default namespace; every XML reader in this class
            // repeats this setup.
            string xmlns = xmlDocument.DocumentElement.GetAttribute("xmlns");
            XmlNamespaceManager nsmgr = new XmlNamespaceManager(
                xmlDocument.NameTable);
            nsmgr.AddNamespace("ns", xmlns);

            uint framework_version = 131072u; // .NETFramework 2.0

            // Only a PropertyGroup that is a direct child of the root is searched, and the first
            // TargetFrameworkVersion in document order is used, whatever its Condition.
            XmlNode node = xmlDocument.DocumentElement.SelectSingleNode(
                    "ns:PropertyGroup/ns:TargetFrameworkVersion", nsmgr);
            if (node != null)
            {
                string framework_version_txt = node.InnerText;
                // Same v4 test as in LoadProjectReferences(MsBuildProjectHelper), with the same
                // defaults.
                if (framework_version_txt != null)
                    if (framework_version_txt.Length > 2)
                        if (framework_version_txt[0] == 'v')
                            if (framework_version_txt[1] == '4')
                                framework_version = 262144u; // .NETFramework 4.0
            }

            //mscorlib and Microsoft.VisualBasic: Not supported but added for compatibility with other code.
            this._referencedAssemblies.Add(new ProjectReference(
                MscorlibAssemblyName, framework_version));
            if (this.Language == ProjectLanguage.VisualBasic)
            {
                this._referencedAssemblies.Add(new ProjectReference(
                    MsVBAssemblyName, framework_version));
            }

            XmlNodeList references;

            // References added by the user
            references = xmlDocument.DocumentElement.SelectNodes(
                "//ns:Reference[@Include]", nsmgr);
            // The leading // in the query finds matching elements at any depth, so references
            // inside every conditioned ItemGroup are collected together.
            if (references != null)
            {
                for (int index = references.Count, i = 0; i < index; i++)
                {
                    // The reference kind comes from ProjectReference itself, built from the node,
                    // not from the element name, so each of the three loops sorts its results the
                    // same way.
                    ProjectReference projectReference = new ProjectReference(this, references[i]);
                    if (projectReference.ReferenceType == ReferenceType.Project)
                    {
                        // Project references are keyed by Name and a repeated name is skipped,
                        // while other references are appended to _referencedAssemblies with no
                        // such check.
                        if (!this._referencedProjects.Contains(projectReference.Name))
                            this._referencedProjects.Add(projectReference.Name, projectReference);
                    }
                    else
                        this._referencedAssemblies.Add(projectReference);
                }
            }

            // Reference added by COM
            references = xmlDocument.DocumentElement.SelectNodes(
                "//ns:COMReference[@Include]", nsmgr);
            if (references != null)
            {
                for (int index = references.Count, i = 0; i < index; i++)
                {
                    ProjectReference projectReference = new ProjectReference(this, references[i]);
                    if (projectReference.ReferenceType == ReferenceType.Project)
                    {
                        if (!this._referencedProjects.Contains(projectReference.Name))
                            this._referencedProjects.Add(projectReference.Name, projectReference);
                    }
                    else
                        this._referencedAssemblies.Add(projectReference);
                }
            }

            // Reference added by a project
            references = xmlDocument.DocumentElement.SelectNodes(
                "//ns:ProjectReference[@Include]", nsmgr);
            if (references != null)
            {
                for (int index = references.Count, i = 0; i < index; i++)
                {
                    ProjectReference projectReference = new ProjectReference(this, references[i]);
                    if (projectReference.ReferenceType == ReferenceType.Project)
                    {
                        if (!this._referencedProjects.Contains(projectReference.Name))
                            this._referencedProjects.Add(projectReference.Name, projectReference);
                    }
                    else
                        this._referencedAssemblies.Add(projectReference);
                }
            }
        }

        /// <summary>
        /// Loads the project properties from a project xml document.
        /// </summary>
        /// <param name="xmlDocument">
        /// The xml document being loaded.
        /// </param>
        private void LoadAssemblyNameRootNamespace(XmlDocument xmlDocument)
        {
            // The inherited root namespace starts as the parser's global namespace and is replaced
            // only for Visual Basic when the file sets RootNamespace; for C# the private field
            // receives the value, so _rootNamespace keeps the global namespace.
            IParserService parserService = ServiceManager.Services.GetService(typeof(IParserService)) as IParserService;
            this._rootNamespace = parserService.GlobalNamespace;

            string xmlns = xmlDocument.DocumentElement.GetAttribute("xmlns");
            XmlNamespaceManager nsmgr = new XmlNamespaceManager(
                xmlDocument.NameTable);
            nsmgr.AddNamespace("ns", xmlns);

            XmlNode node = null;
            // SelectSingleNode returns the first match in document order, so when several
            // top-level PropertyGroups define the same property, the first one wins regardless of
            // its Condition.
            node = xmlDocument.DocumentElement.SelectSingleNode(
                "ns:PropertyGroup/ns:RootNamespace", nsmgr);
            if (node != null)
            {
                if (this.Language == ProjectLanguage.VisualBasic)
                    this._rootNamespace = node.InnerText;
                else if (this.Language == ProjectLanguage.CSharp)
                    this.rootNamespace = node.InnerText;
            }

            node = xmlDocument.DocumentElement.SelectSingleNode(
                    "ns:PropertyGroup/ns:AssemblyName", nsmgr);
            if (node != null)
                this._assemblyName = node.InnerText;

            // The Option settings are read only for Visual Basic; when an element is missing the
            // field keeps its default.
            if (this.Language == ProjectLanguage.VisualBasic)
            {
                node = xmlDocument.DocumentElement.SelectSingleNode(
                    "ns:PropertyGroup/ns:OptionCompare", nsmgr);
                if (node != null)
                    this.optionCompare = node.InnerText;

                node = xmlDocument.DocumentElement.SelectSingleNode(
                    "ns:PropertyGroup/ns:OptionExplicit", nsmgr);
                if (node != null)
                    this.optionExplicit = node.InnerText;

                node = xmlDocument.DocumentElement.SelectSingleNode(
                    "ns:PropertyGroup/ns:OptionStrict", nsmgr);
                if (node != null)
                    this.optionStrict = node.InnerText;

                node = xmlDocument.DocumentElement.SelectSingleNode(
                    "ns:PropertyGroup/ns:OptionInfer", nsmgr);
                if (node != null)
                    this.optionInfer = node.InnerText;
            }

            node = xmlDocument.DocumentElement.SelectSingleNode(
                "ns:PropertyGroup/ns:OutputType", nsmgr);
            if (node != null)
            {
                // The try guards the switch, and any exception there sets Library; text that
                // matches no case, including an empty element, gives Unknown instead.
                try
                {
                    switch (node.InnerText)
                    {
                        case "Library": this._outputType = ProjectOutputType.Library; break;
                        case "WinExe": this._outputType = ProjectOutputType.WinExe; break;
                        case "Exe": this._outputType = ProjectOutputType.Exe; break;
                        default: this._outputType = ProjectOutputType.Unknown; break;
                    }
                }
                catch
                {
                    this._outputType = ProjectOutputType.Library;
                }
            }

            // The tools version is read again from this same document after LoadProject already
            // read it from the file; both reads can set Constants.Version.
            this.LoadToolsVersion(xmlDocument);

            node = xmlDocument.DocumentElement.SelectSingleNode(
                "ns:PropertyGroup/ns:AssemblyOriginatorKeyFile", nsmgr);
            if (node != null)
                this._assemblyOriginatorKeyFile = node.InnerText;

            node = xmlDocument.DocumentElement.SelectSingleNode(
                "ns:PropertyGroup/ns:SignAssembly", nsmgr);
            if (node != null)
                this._signAssembly = node.InnerText;

            XmlNodeList nodes;

            // Every top-level DocumentationFile element is scanned and the first one with
            // non-empty text is used; for example, groups holding an empty value and then Docs.xml
            // give Docs.xml. If none has text, _documentationFile keeps its value.
            nodes = xmlDocument.DocumentElement.SelectNodes(
                "ns:PropertyGroup/ns:DocumentationFile", nsmgr);
            if (nodes != null)
            {
                if (nodes.Count > 0)
                {
                    for (int index = nodes.Count, i = 0; i < index; i++)
                    {
                        node = nodes[i];
                        if (node.InnerText != null)
                        {
                            if (node.InnerText.Length > 0)
                            {
                                this._documentationFile = node.InnerText;
                                break;
                            }
                        }
                    }
                }
            }

            node = xmlDocument.DocumentElement.SelectSingleNode(
                "ns:PropertyGroup/ns:StartupObject", nsmgr);
            if (node != null)
                this._startupObject = node.InnerText;
        }

        /// <summary>
        /// Loads imports from a project xml document.
        /// </summary>
        /// <param name="xmlDocument">
        /// The xml document being loaded.
        /// </param>
        private void LoadImports(XmlDocument xmlDocument)
        {
            // Each Import element with an Include attribute, at any depth, becomes one entry in
            // document order.
            string xmlns = xmlDocument.DocumentElement.GetAttribute("xmlns");
            XmlNamespaceManager nsmgr = new XmlNamespaceManager(xmlDocument.NameTable);
            nsmgr.AddNamespace("ns", xmlns);

            XmlNodeList nodes = xmlDocument.DocumentElement.SelectNodes("//ns:Import[@Include]", nsmgr);
            if (nodes != null)
            {
                int nodesCount = nodes.Count;
                // The collection is sized to the node count up front and replaces any earlier
                // imports.
                this._imports = new CustomStringCollection(nodesCount);
                for (int index = 0; index < nodesCount; index++)
                {
                    string value = null;
                    // Reading the attribute is guarded so a failing node is logged and skipped
                    // instead of ending the whole import list.
                    try
                    {
                        value = nodes[index].Attributes["Include"].Value;
                    }
                    catch (Exception ex)
                    {
                        IHandledExceptionService handledExceptionService = ServiceManager.Services.GetService(typeof(IHandledExceptionService)) as IHandledExceptionService;
                        handledExceptionService.LogExceptionHandler(ex);
                        continue;
                    }

                    if (value != null)
                        this._imports.Add(value);
                }
            }
            else
                this._imports = new CustomStringCollection();
        }

        /// <summary>
        /// Loads the project properties using the cached property values of the msbuild engine.
        /// </summary>
        /// <param name="engine">
        /// The msbuild engine.
        /// </param>
        private void LoadProperties13(MsBuildProjectHelper engine)
        {
            // Reads the project settings from the cached values of the retry engine; most reads
            // sit in their own try, so one failing property does not stop the others, while the
            // last block groups framework, signing, documentation and startup values so one
            // failure there skips the rest of that block.
            try
            {
                if (this.Language == ProjectLanguage.VisualBasic)
                {
                    if (engine != null)
                        this._rootNamespace = engine.GetCachedProperty("RootNamespace");
                }
                else if (this.Language == ProjectLanguage.CSharp && engine != null)
                    this.rootNamespace = engine.GetCachedProperty("RootNamespace");
            }
            catch
            {
            }

            // Only the inherited _rootNamespace is tested, so a null or blank Visual Basic value,
            // such as three spaces, is replaced by the parser's global namespace; for C#, where
            // this method does not write _rootNamespace, it takes the global namespace whenever it
            // is still empty, while rootNamespace keeps the engine value.
            if (this._rootNamespace == null || this._rootNamespace.Trim().Length == 0)
            {
                IParserService parserService = ServiceManager.Services.GetService(typeof(IParserService)) as IParserService;
                this._rootNamespace = parserService.GlobalNamespace;
            }

            try
            {
                // With a null engine the assembly name keeps its previous value; this.Name is used
                // only when the engine call throws.
                if (engine != null)
                    this._assemblyName = engine.GetCachedProperty("AssemblyName");
            }
            catch
            {
                this._assemblyName = this.Name;
            }

            try
            {
                if (engine != null)
                {
                    // A null or unlisted value falls to default and gives Unknown, since a switch
                    // on a null string matches no case label; Library is used only when the call
                    // throws.
                    switch (engine.GetCachedProperty("OutputType"))
                    {
                        case "Library": this._outputType = ProjectOutputType.Library; break;
                        case "WinExe": this._outputType = ProjectOutputType.WinExe; break;
                        case "Exe": this._outputType = ProjectOutputType.Exe; break;
                        default: this._outputType = ProjectOutputType.Unknown; break;
                    }
                }
            }
            catch
            {
                this._outputType = ProjectOutputType.Library;
            }

            // As in the XML path the Option values are read only for Visual Basic, but here each
            // field takes whatever the engine returns and keeps its default only when the call
            // throws.
            if (this.Language == ProjectLanguage.VisualBasic)
            {
                try
                {
                    if (engine != null)
                        this.optionCompare = engine.GetCachedProperty("OptionCompare");
                }
                catch
                {
                }

                try
                {
                    if (engine != null)
                        this.optionExplicit = engine.GetCachedProperty("OptionExplicit");
                }
                catch
                {
                }

                try
                {
                    if (engine != null)
                        this.optionStrict = engine.GetCachedProperty("OptionStrict");
                }
                catch
                {
                }

                try
                {
                    if (engine != null)
                        this.optionInfer = engine.GetCachedProperty("OptionInfer");
                }
                catch
                {
                }
            }

            try
            {
                // This block does not test engine for null; any exception, including one from a
                // null engine, is logged and the later fields of the block keep their values.
                string targetFrameworkVersion = engine.GetCachedProperty("TargetFrameworkVersion");
                if (targetFrameworkVersion != null)
                {
                    // Only these four framework strings change Constants.Version, overriding what
                    // LoadToolsVersion set; for example v4.5.1 gives 12.0, while v4.0 or v4.6
                    // leave the value as it was.
                    if (targetFrameworkVersion == "v4.5.5")
                        Constants.Version = "15.0";
                    else if (targetFrameworkVersion == "v4.5.2")
                        Constants.Version = "14.0";
                    else if (targetFrameworkVersion == "v4.5.1")
                        Constants.Version = "12.0";
                    else if (targetFrameworkVersion == "v4.5")
                        Constants.Version = "11.0";
                }

                this._assemblyOriginatorKeyFile = engine.GetCachedProperty("AssemblyOriginatorKeyFile");
                UnhandledExceptionManager.LogHandler("_assemblyOriginatorKeyFile = " + this._assemblyOriginatorKeyFile);
                this._signAssembly = engine.GetCachedProperty("SignAssembly");
                this._documentationFile = engine.GetCachedProperty("DocumentationFile");
                this._startupObject = engine.GetCachedProperty("StartupObject");
            }
            catch (Exception ex)
            {
                IHandledExceptionService handledExceptionService = ServiceManager.Services.GetService(typeof(IHandledExceptionService)) as IHandledExceptionService;
                handledExceptionService.LogExceptionHandler(ex);
            }
        }

        /// <summary>
        /// Loads the project properties using the evaluated property values of the msbuild engine.
        /// </summary>
        /// <param name="engine">
        /// The msbuild engine.
        /// </param>
        private void LoadProperties15(MsBuildProjectHelper engine)
        {
            // Evaluated-engine counterpart of LoadProperties13 with the same fields, defaults and
            // error handling; values come from GetFinalPropertyValue and, in the last block, from
            // GetEvaluatedPropertyValue.
            try
            {
                if (this.Language == ProjectLanguage.VisualBasic)
                {
                    if (engine != null)
                        this._rootNamespace = engine.GetFinalPropertyValue("RootNamespace");
                }
                else if (this.Language == ProjectLanguage.CSharp && engine != null)
                    this.rootNamespace = engine.GetFinalPropertyValue("RootNamespace");
            }
            catch
            {
            }

            // Same root namespace fallback as in LoadProperties13, so for C# the inherited field
            // takes the global namespace while rootNamespace keeps the evaluated value.
            if (this._rootNamespace == null || this._rootNamespace.Trim().Length == 0)
            {
                IParserService parserService = ServiceManager.Services.GetService(typeof(IParserService)) as IParserService;
                this._rootNamespace = parserService.GlobalNamespace;
            }

            try
            {
                if (engine != null)
                    this._assemblyName = engine.GetFinalPropertyValue("AssemblyName");
            }
            catch
            {
                this._assemblyName = this.Name;
            }

            try
            {
                if (engine != null)
                {
                    switch (engine.GetFinalPropertyValue("OutputType"))
                    {
                        case "Library": this._outputType = ProjectOutputType.Library; break;
                        case "WinExe": this._outputType = ProjectOutputType.WinExe; break;
                        case "Exe": this._outputType = ProjectOutputType.Exe; break;
                        default: this._outputType = ProjectOutputType.Unknown; break;
                    }
                }
            }
            catch
            {
                this._outputType = ProjectOutputType.Library;
            }

            if (this.Language == ProjectLanguage.VisualBasic)
            {
                try
                {
                    if (engine != null)
                        this.optionCompare = engine.GetFinalPropertyValue("OptionCompare");
                }
                catch
                {
                }

                try
                {
                    if (engine != null)
                        this.optionExplicit = engine.GetFinalPropertyValue("OptionExplicit");
                }
                catch
                {
                }

                try
                {
                    if (engine != null)
                        this.optionStrict = engine.GetFinalPropertyValue("OptionStrict");
                }
                catch
                {
                }

                try
                {
                    if (engine != null)
                        this.optionInfer = engine.GetFinalPropertyValue("OptionInfer");
                }
                catch
                {
                }
            }

            try
            {
                // This path maps only v4.5, to 11.0; every other framework string leaves
                // Constants.Version as LoadToolsVersion set it.
                string targetFrameworkVersion = engine.GetEvaluatedPropertyValue("TargetFrameworkVersion");
                if (targetFrameworkVersion != null)
                {
                    if (targetFrameworkVersion == "v4.5")
                        Constants.Version = "11.0";
                }

                this._assemblyOriginatorKeyFile = engine.GetEvaluatedPropertyValue("AssemblyOriginatorKeyFile");
                UnhandledExceptionManager.LogHandler("_assemblyOriginatorKeyFile = " + this._assemblyOriginatorKeyFile);
                this._signAssembly = engine.GetEvaluatedPropertyValue("SignAssembly");
                this._documentationFile = engine.GetEvaluatedPropertyValue("DocumentationFile");
                this._startupObject = engine.GetEvaluatedPropertyValue("StartupObject");
            }
            catch (Exception ex)
            {
                IHandledExceptionService handledExceptionService = ServiceManager.Services.GetService(typeof(IHandledExceptionService)) as IHandledExceptionService;
                handledExceptionService.LogExceptionHandler(ex);
            }
        }

        /// <summary>
        /// Loads the compiled files listed in a project xml document.
        /// </summary>
        /// <param name="xmlDocument">
        /// The xml document being loaded.
        /// </param>
        private void LoadProjectFiles(XmlDocument xmlDocument)
        {
            // Each Compile element with an Include attribute, at any depth, is resolved against
            // _baseDirectory, filtered by the project service and added once by full path.
            string xmlns = xmlDocument.DocumentElement.GetAttribute("xmlns");
            XmlNamespaceManager nsmgr = new XmlNamespaceManager(xmlDocument.NameTable);
            nsmgr.AddNamespace("ns", xmlns);

            XmlNodeList nodes = xmlDocument.DocumentElement.SelectNodes("//ns:Compile[@Include]", nsmgr);
            if (nodes != null)
            {
                for (int index = nodes.Count, i = 0; i < index; i++)
                {
                    XmlNode node = nodes[i];
                    XmlAttribute includeAttribute = node.Attributes["Include"];
                    if (includeAttribute != null)
                    {
                        string include = includeAttribute.InnerText;
                        if (include != null)
                        {
                            if (include.Length > 0)
                            {
                                // A relative Include such as Folder\File.cs becomes an absolute
                                // path under the project folder, while the relative form is kept
                                // as the ProjectFile name.
                                string fullName = FileUtilityService.RelativeToAbsolutePath(this._baseDirectory, include);
                                IProjectService projectService = ServiceManager.Services.GetService(typeof(IProjectService)) as IProjectService;
                                // Files the project service does not support are skipped without
                                // any log entry.
                                if (projectService.IsSupportedProjectFile(fullName))
                                {
                                    ProjectFile pf = new ProjectFile(this, include, fullName);
                                    // Duplicates are detected by full path, so a file listed
                                    // twice, or already present from an earlier load, is kept
                                    // once.
                                    if (!this._projectFiles.Contains(pf.FullName))
                                        this._projectFiles.Add(pf.FullName, pf, true);
                                }
                            }
                        }
                    }
                }
                // Returning here means _unsupported is set only when SelectNodes gives null, not
                // when the project merely has no Compile items.
                return;
            }

            this._unsupported = true;
        }

        /// <summary>
        /// Loads the project configurations using the xml document engine.
        /// </summary>
        /// <param name="xmlDocument">
        /// The xml document being loaded.
        /// </param>
        private void LoadConfigurations(XmlDocument xmlDocument)
        {
            string xmlns = xmlDocument.DocumentElement.GetAttribute("xmlns");
            XmlNamespaceManager nsmgr = new XmlNamespaceManager(xmlDocument.NameTable);
            nsmgr.AddNamespace("ns", xmlns);

            XmlNodeList nodes = null;
            // J# projects are marked unsupported and get no configurations; for other languages
            // every PropertyGroup with a Condition attribute, at any depth, becomes a
            // Configuration built from that node.
            if (this.Language == ProjectLanguage.JSharp)
                this._unsupported = true;
            else
                nodes = xmlDocument.DocumentElement.SelectNodes("//ns:PropertyGroup[@Condition]", nsmgr);

            // A null selection also marks the project unsupported, which covers the J# case
            // because nodes stays null there.
            if (nodes != null)
            {
                foreach (XmlNode node in nodes)
                {
                    Configuration configuration = new Configuration(Language, node);
                    // Configurations are appended to the existing _configurations, so that
                    // collection must already exist before this method runs.
                    this._configurations.Add(configuration);
                }
            }
            else
                this._unsupported = true;
        }

        /// <summary>
        /// Loads the project configurations using the evaluated values of the msbuild engine.
        /// </summary>
        /// <param name="engine">
        /// The msbuild engine.
        /// </param>
        private void LoadConfigurations15(MsBuildProjectHelper engine)
        {
            // J# projects stop here marked unsupported, as in the XML path.
            if (this.Language == ProjectLanguage.JSharp)
            {
                this._unsupported = true;
                return;
            }

            if (engine != null)
            {
                // For each configuration value found in the project's conditions, the engine's
                // Configuration property is set first and the Configuration object is then built
                // from the engine, so it reads the engine as set for that value; the property must
                // therefore be set before each object is built.
                string[] configurations = engine.GetConditionedPropertyValues("Configuration");
                if (configurations != null)
                {
                    for (int index = configurations.Length, i = 0; i < index; i++)
                    {
                        string configuration = configurations[i];
                        // After the loop the engine is left with the last configuration value as
                        // its Configuration property.
                        engine.SetProperty("Configuration", configuration);

                        // This path passes false to Configuration, while LoadConfigurations13
                        // passes true with the same engine type.
                        Configuration c = new Configuration(Language, engine, false);
                        this._configurations.Add(c);
                    }
                }
            }
        }

        /// <summary>
        /// Loads the project configurations using the conditioned properties of the msbuild engine.
        /// </summary>
        /// <param name="engine">
        /// The msbuild engine.
        /// </param>
        private void LoadConfigurations13(MsBuildProjectHelper engine)
        {
            // Same sequence as LoadConfigurations15, using the retry engine's
            // GetConditionedProperties and SetPropertyValue and passing true to Configuration.
            if (this.Language == ProjectLanguage.JSharp)
            {
                this._unsupported = true;
                return;
            }

            if (engine != null)
            {
                string[] configurations = engine.GetConditionedProperties("Configuration");
                if (configurations != null)
                {
                    for (int index = configurations.Length, i = 0; i < index; i++)
                    {
                        string configuration = configurations[i];
                        engine.SetPropertyValue("Configuration", configuration);

                        Configuration c = new Configuration(Language, engine, true);
                        this._configurations.Add(c);
                    }
                }
            }
        }

        /// <summary>
        /// Loads source and resource files from the specified directory, using recursion.
        /// </summary>
        /// <param name="directory">
        /// The directory being searched.
        /// </param>
        private void LoadCodeFiles(string directory)
        {
            // Walks the tree depth first: files of the current folder go to LoadCodeFile before
            // any subfolder is entered, and each subfolder is handled by a recursive call.
            string[] files = FileUtilityService.DirectoryGetFiles(directory);
            if (files != null)
            {
                for (int index = files.Length, i = 0; i < index; i++)
                    this.LoadCodeFile(files[i]);
            }

            string[] directories = FileUtilityService.DirectoryGetDirectories(directory);
            if (directories != null)
            {
                for (int index = directories.Length, i = 0; i < index; i++)
                    this.LoadCodeFiles(directories[i]);
            }
        }

        private void LoadCodeFile(string fullName)
        {
            // Only files the project service supports are added; the rest are ignored.
            IProjectService projectService = ServiceManager.Services.GetService(typeof(IProjectService)) as IProjectService;
            if (projectService.IsSupportedProjectFile(fullName))
            {
                string fileName = Path.GetFileName(fullName);
                // The extension is lower-cased so that .VB and .vb are treated alike.
                string extensionText = Path.GetExtension(fileName).ToLower();

                // Meeting a .vb file while a web site is still set to C# switches the
                // WebSiteAdapter to Visual Basic; files added before keep their place, and later
                // .vb files already see Visual Basic and skip this step.
                if (extensionText == ".vb")
                {
                    /** Determine if this needs an upgrade to VisualBasic **/
                    if (this.Language == ProjectLanguage.CSharp && this is WebSiteAdapter)
                    {
                        WebSiteAdapter msb = (WebSiteAdapter)this;
                        msb.SetLanguage(ProjectLanguage.VisualBasic);
                    }
                }

                // The ProjectFile is given the bare file name, while duplicates are detected by
                // its full path.
                ProjectFile pf = new ProjectFile(this, fileName, fullName);
                if (!this._projectFiles.Contains(pf.FullName))
                    this._projectFiles.Add(pf.FullName, pf, true);
            }
        }

        /// <summary>
        /// Loads a project xml document, resolving local web addresses
        /// to their physical folders.
        /// </summary>
        /// <param name="fileName">The file name being loaded.</param>
        /// <returns>The loaded document, or null if it is not supported.</returns>
        private XmlDocument LoadXmlDocument(string fileName)
        {
            // Loads the project XML for the fallback path; a missing file or any exception marks
            // the project unsupported and returns null.
            XmlDocument xmlDocument = new XmlDocument();
            xmlDocument.XmlResolver = null;
            try
            {
                // ToUpper makes the prefix test case-insensitive; a local web address is
                // translated to a path on disk through the virtual roots stored in the registry.
                if (fileName.ToUpper().StartsWith("HTTP://LOCALHOST"))
                {
                    // After the prefix, the virtual root runs up to the next slash:
                    // /site/app.vbproj gives virtual root /site and relative path /app.vbproj,
                    // which the Replace turns into a platform path. Without a second slash IndexOf
                    // returns -1, Substring throws and the catch returns null.
                    string virtualRoot = fileName.Substring("HTTP://LOCALHOST".Length);
                    virtualRoot = virtualRoot.Substring(0, virtualRoot.IndexOf("/", 1));
                    string relativePath = fileName.Substring("HTTP://LOCALHOST".Length + virtualRoot.Length)
                        .Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar);

                    // The key is opened read-only; if it is missing, fileName stays the web
                    // address, File.Exists then fails and the project is marked unsupported.
                    RegistryKey virtualRootsKey = Registry.LocalMachine.OpenSubKey(
                        "System\\CurrentControlSet\\Services\\W3SVC\\Parameters\\Virtual Roots", false);
                    if (virtualRootsKey != null)
                    {
                        // Registry value names are the virtual roots; the string.Empty default
                        // makes an unknown root leave fileName unchanged.
                        string physicalPath = (string)virtualRootsKey.GetValue(virtualRoot, string.Empty);
                        if (physicalPath != null)
                        {
                            if (physicalPath.Length > 0)
                            {
                                // Only the text before the first comma of the registry value is
                                // taken as the physical folder, and the relative path is appended
                                // to it; a value without a comma makes IndexOf return -1 and
                                // Substring throw, which the catch turns into null.
                                fileName = physicalPath.Substring(0, physicalPath.IndexOf(",")) + relativePath;
                                // _baseDirectory and _fileName are updated so later relative
                                // paths, such as Compile includes, resolve against the physical
                                // folder.
                                this._baseDirectory = Path.GetDirectoryName(fileName);
                                this._fileName = fileName;
                            }
                        }
                    }
                }

                if (File.Exists(fileName))
                    xmlDocument.Load(fileName);
                else
                {
                    this._unsupported = true;
                    return null;
                }
            }
            catch (Exception)
            {
                this._unsupported = true;
                return null;
            }
            return xmlDocument;
        }

        /// <summary>
        /// Reads the tools version of a project file.
        /// </summary>
        /// <param name="fileName">The file name being loaded.</param>
        private void LoadToolsVersion(string fileName)
        {
            // Parses the file only to read its ToolsVersion; a missing or malformed file is logged
            // and otherwise ignored, so loading goes on.
            try
            {
                XmlDocument xmlDocument = new XmlDocument();
                xmlDocument.XmlResolver = null;
                xmlDocument.Load(fileName);
                this.LoadToolsVersion(xmlDocument);
            }
            catch (Exception ex)
            {
                UnhandledExceptionManager.LogExceptionHandler(ex);
            }
        }

        /// <summary>
        /// Reads the tools version of a project xml document.
        /// </summary>
        /// <param name="xmlDocument">The xml document being loaded.</param>
        private void LoadToolsVersion(XmlDocument xmlDocument)
        {
            try
            {
                // GetAttribute returns an empty string when the attribute is absent, so a project
                // without ToolsVersion maps to 8.0 and one with 3.5 maps to 9.0; any other value
                // leaves Constants.Version unchanged.
                string toolsVersion = xmlDocument.DocumentElement.GetAttribute("ToolsVersion");
                if (toolsVersion != null)
                {
                    switch (toolsVersion)
                    {
                        case "3.5": Constants.Version = "9.0"; break;
                        case "": Constants.Version = "8.0"; break;
                    }
                }
            }
            catch (Exception ex)
            {
                UnhandledExceptionManager.LogExceptionHandler(ex);
            }
        }
        #endregion

        #region Web Load Methods
        /// <summary>
        /// Sets the output type of a web site.
        /// </summary>
        /// <param name="xmlDocument">
        /// The web.config document being loaded.
        /// </param>
        private void LoadWebSiteOutputType(XmlDocument xmlDocument)
        {
            // The web.config document is not read here; every web site gets the Library output
            // type.
            this._outputType = ProjectOutputType.Library;
        }

        /// <summary>
        /// Loads the default web site references and those listed in a Web.config file.
        /// </summary>
        /// <param name="xmlDocument">
        /// The xml document being loaded.
        /// </param>
        private void LoadWebSiteReferencesVS2005(XmlDocument xmlDocument)
        {
            // Starts a new reference list with a fixed set of framework assemblies, all given the
            // 2.0 value, then adds each assembly listed under
            // system.web/compilation/assemblies/add in web.config.
            this._referencedAssemblies = new ProjectReferencesArray();

            //mscorlib: Not supported but added for compatibility with other code.
            this._referencedAssemblies.Add(new ProjectReference(
                    MscorlibAssemblyName, 131072u)); // .NETFramework 2.0

            // The Visual Basic runtime is added only if Language is already Visual Basic, which
            // LoadCodeFile may have set while collecting the site's files.
            if (this.Language == ProjectLanguage.VisualBasic)
            {
                this._referencedAssemblies.Add(new ProjectReference(
                    MsVBAssemblyName, 131072u)); // .NETFramework 2.0
            }

            this._referencedAssemblies.Add(new ProjectReference("System", 131072u)); // .NETFramework 2.0
            this._referencedAssemblies.Add(new ProjectReference("System.Configuration", 131072u));
            this._referencedAssemblies.Add(new ProjectReference("System.Data", 131072u));
            this._referencedAssemblies.Add(new ProjectReference("System.Drawing", 131072u));
            this._referencedAssemblies.Add(new ProjectReference("System.EnterpriseServices", 131072u));
            this._referencedAssemblies.Add(new ProjectReference("System.IdentityModel", 131072u));
            this._referencedAssemblies.Add(new ProjectReference("System.Runtime.Serialization", 131072u));
            this._referencedAssemblies.Add(new ProjectReference("System.ServiceModel", 131072u));
            this._referencedAssemblies.Add(new ProjectReference("System.ServiceModel.Web", 131072u));
            this._referencedAssemblies.Add(new ProjectReference("System.Web", 131072u));
            this._referencedAssemblies.Add(new ProjectReference("System.Web.Services", 131072u));
            this._referencedAssemblies.Add(new ProjectReference("System.Web.Mobile", 131072u));
            this._referencedAssemblies.Add(new ProjectReference("System.WorkflowServices", 131072u));
            this._referencedAssemblies.Add(new ProjectReference("System.Xml", 131072u));

            if (xmlDocument.DocumentElement != null)
            {
                XmlNamespaceManager nsmgr = null;
                string xmlns = xmlDocument.DocumentElement.GetAttribute("xmlns");
                if (xmlns != null)
                {
                    nsmgr = new XmlNamespaceManager(
                        xmlDocument.NameTable);
                    nsmgr.AddNamespace("ns", xmlns);
                }

                // PrepareXPath receives the namespace manager built above and forms the query for
                // the compilation assemblies; each matching add element becomes a reference built
                // from its node.
                XmlNodeList references = xmlDocument.SelectNodes(AbstractBaseProject.PrepareXPath(nsmgr,
                    "system.web/compilation/assemblies/add"), nsmgr);
                if (references != null)
                {
                    for (int index = references.Count, i = 0; i < index; i++)
                    {
                        XmlNode reference = references[i];
                        this._referencedAssemblies.Add(new ProjectReference(this, reference));
                    }
                }
            }
        }

        /// <summary>
        /// Loads the assemblies in the Bin folder of a web site,
        /// since Web Site References are not in the Web.config file
        /// like they are for .vbproj projects.
        /// </summary>
        /// <param name="fileName">The web site folder being loaded.</param>
        private void LoadWebSiteReferencesBin(string fileName)
        {
            // Adds each DLL in the site's Bin folder as a reference built from its path, appending
            // to the list that LoadWebSiteReferencesVS2005 created; a missing folder adds nothing.
            string path = Path.Combine(fileName, "Bin");
            if (Directory.Exists(path))
            {
                string[] dllFiles = FileUtilityService.DirectoryGetFiles(path, "*.dll");
                if (dllFiles != null)
                {
                    for (int index = dllFiles.Length, i = 0; i < index; i++)
                        this._referencedAssemblies.Add(new ProjectReference(this, dllFiles[i]));
                }
            }
        }
        #endregion
    }
}
