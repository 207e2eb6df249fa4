/*
 * Builds a description of one assembly, project or COM reference from whichever source supplies
 * it: a framework assembly name, a DTE reference, an msbuild XML node, a file path, an msbuild
 * item read through reflection, or a web site reference. Each constructor sets the reference type,
 * resolves a file path and version, and logs an error when a non-project reference has no existing
 * file. The DTE, web site and reflection constructors leave _referenceResolved false. For those,
 * ReferencePath and Version resolve the path later through LazyResolveReference, and Error is not
 * recomputed until one of those two is read. UpdateProjectReference re-checks the file system, and
 * UsedInOtherProjects compares this reference with the references of the other projects in the
 * open solution.
 */
using System;
using System.IO;
using System.Xml;
using System.Collections;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.InteropServices;
using EnvDTE;
using VSLangProj;
using VsWebSite;
using App.PropertyFiles;
using TalreLio.Core.ExceptionHandling;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using TalreLio.Core.Utils;
using TalreLio.Core.Win32;

namespace TalreLio.Core.Project
{
    /// <summary>
    /// Reference as found in a .csproj msbuild project file
    /// </summary>
    [Serializable]
    internal sealed class ProjectReference : IProjectReference
    {
        /// <summary>
        /// Format pattern that turns a short assembly name into a file name, so System.Xml becomes
        /// System.Xml.dll.
        /// </summary>
        const string _dot_dll = "{0}.dll";

        ReferenceType _type;
        /// <summary>
        /// Absolute path of the resolved file. It stays empty until a constructor,
        /// LazyResolveReference or UpdateProjectReference fills it, and
        /// ResolveAssemblyReferencePath returns empty rather than null on a miss.
        /// </summary>
        string        _refPath        = String.Empty;
        /// <summary>
        /// Set only from a DTE reference. When it is empty, the Identity property falls back to
        /// Name.
        /// </summary>
        string        _identity       = String.Empty;
        string        _name           = String.Empty;
        string        _assemblyName   = String.Empty;
        /// <summary>
        /// Starts as the Include or assembly attribute value in the XML constructor, and a HintPath
        /// child element overrides it. UpdateProjectReferenceByFileSystemCheck tries it first,
        /// before the project GUID or the COM fields.
        /// </summary>
        string        _hintPath       = String.Empty;
        /// <summary>
        /// A non-empty value marks the reference as a project reference in the XML and msbuild
        /// constructors and in the file-system check.
        /// </summary>
        string        _projectGuid    = String.Empty;
        string        _guid           = String.Empty;
        string        _versionMajor   = String.Empty;
        string        _versionMinor   = String.Empty;
        string        _lcid           = String.Empty;
        /// <summary>
        /// The COM path lookup compares this with "primary". A COM reference survives the
        /// file-system check only when this field, _guid, _versionMajor, _versionMinor and _lcid
        /// are all non-empty.
        /// </summary>
        string        _wrapperTool    = String.Empty;
        string        _version        = String.Empty;
        /// <summary>
        /// Filled only by the web site branch of LazyResolveReference, then used as the name passed
        /// to the global assembly cache lookup.
        /// </summary>
        string        _strongName     = string.Empty;
        IProject      _project;
        /// <summary>
        /// True when a non-project reference ended with an empty path or a missing file.
        /// UpdateProjectReference also sets it when the file-system check throws.
        /// </summary>
        bool          _errorLoading   = false;
        /// <summary>
        /// False means ReferencePath and Version still have to ask the DTE project for the path on
        /// first read. Constructors that resolve eagerly set it to true.
        /// </summary>
        bool          _referenceResolved = false;
        ClassListDictionary _classes = null;

        /// <summary>
        /// Resolves a framework assembly from its short name. A file of that name in the running
        /// runtime's directory is the first candidate, and a file in the registry's framework
        /// install root overrides it.
        /// </summary>
        public ProjectReference(string aName, uint aAssemblyFamily)
        {
            _referenceResolved = true;

            _name = aName;
            // The runtime directory gets a trailing separator so the formatted file name appends
            // cleanly, for example <runtime dir>\System.Xml.dll.
            string currentFwDir = FileUtilityService.EnsureTrailingSeparator(RuntimeEnvironment.GetRuntimeDirectory());
            _refPath = currentFwDir + String.Format(CultureInfo.InvariantCulture, _dot_dll, aName);

            string fwPath = RegistryAccess.GetLMStringRegistryValue(@"Microsoft\.NETFramework", "InstallRoot", String.Empty);
            // The family values 0x040000 and 0x040005, which the code marks as 4.0 and 4.5, pick
            // the v4.0.30319 folder. Any other value picks v2.0.50727.
            string fwSpecificPath = (aAssemblyFamily == 0x040000 /*4.0*/|| aAssemblyFamily == 0x040005 /*4.5*/)?Path.Combine(fwPath, @"v4.0.30319"):Path.Combine(fwPath, @"v2.0.50727");
            string frameworkPath = Path.Combine(fwSpecificPath, String.Format(CultureInfo.InvariantCulture, _dot_dll, aName));
            // The install-root copy wins only when that file exists; otherwise the
            // runtime-directory path from above is kept.
            if (File.Exists(frameworkPath))
            {
                _refPath = frameworkPath;
            }

            // When neither candidate file exists, the name goes to the global assembly cache
            // lookup. _hintPath is still empty at this point, so the lookup uses the name alone.
            if (File.Exists(_refPath))
            {
                FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(_refPath);
                _version = GetVersionFromFileVersion(this.CreateShortVersionString(versionInfo));
            }
            else
            {
                _type = ReferenceType.GAC;
                _refPath = ResolveAssemblyReferencePath(_name, _hintPath, false);
                _version = this.GetVersionFromRefPath(_refPath);
                // The error flag is set only in the cache branch. A path that came from
                // File.Exists above is already known to exist.
                _errorLoading = (_refPath == null || _refPath.Length == 0 || !File.Exists(_refPath));
                if (_errorLoading)
                {
                    IHandledExceptionService exManager = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                    exManager.LogHandler(String.Format(CultureInfo.InvariantCulture, "Error loading reference: '{0}'",
                        _name));
                }
            }
            // Whichever branch ran, every instance built here reports its type as Assembly.
            _type = ReferenceType.Assembly;
        }

        /// <summary>
        /// Wraps a DTE reference without resolving its path. _referenceResolved stays false, so the
        /// path and version are looked up lazily from the DTE project on first read.
        /// </summary>
        public ProjectReference(IProject aProject, Reference aReference)
        {
            _project = aProject;
            _name = aReference.Name;
            // Reading Identity can throw for some references. The exception is swallowed, which
            // leaves _identity empty so Identity falls back to Name.
            try
            {
                _identity = aReference.Identity;
            }
            catch (Exception)
            {
            }
            switch (aReference.Type)
            {
                case prjReferenceType.prjReferenceTypeAssembly:
                    _type = ReferenceType.Assembly;
                    try
                    {
                        // An assembly reference that has a source project becomes a project
                        // reference named after that project. An exception while reading
                        // SourceProject keeps it as a plain Assembly.
                        if (aReference.SourceProject != null)
                        {
                            _type = ReferenceType.Project;
                            _name = aReference.SourceProject.Name;
                        }
                    }
                    catch (Exception)
                    {
                    }
                    break;
                case prjReferenceType.prjReferenceTypeActiveX:
                    _type = ReferenceType.Com;
                    break;
                // Reference types other than assembly and ActiveX leave _type at its default
                // value.
                default:
                    break;
            }
        }

        /// <summary>
        /// Parses a Reference, ProjectReference or COMReference-style element of an msbuild XML
        /// project. The type is picked in this order: project GUID, then COM GUID, then a hint path
        /// that resolves to a file, then the global assembly cache.
        /// </summary>
        public ProjectReference(IProject aProject, XmlNode aNode)
        {
            _referenceResolved = true;
            _project = aProject;
            if (aNode.Attributes["Include"] != null)
            {
                // The Include value seeds _name, _hintPath and _assemblyName at once. Child
                // elements read below may override _name and _hintPath.
                _hintPath = _name = _assemblyName = aNode.Attributes["Include"].Value;
            }
            // Falls back to an "assembly" attribute when there is no Include or it is empty. That
            // attribute must exist here, or the Value access throws.
            if (_name == null || _name.Length == 0)
            {
                _hintPath = _name = _assemblyName = aNode.Attributes["assembly"].Value;
            }
            XmlDocument doc = aNode.OwnerDocument;
            // Child elements live in the document's default namespace, so that URI is bound to the
            // prefix "ns" for the XPath queries. The root element must carry an xmlns attribute.
            string nsUri = doc.DocumentElement.Attributes["xmlns"].Value;
            XmlNamespaceManager nsMgr = new XmlNamespaceManager(doc.NameTable);
            nsMgr.AddNamespace("ns", nsUri);

            XmlNode subNode;
            subNode = aNode.SelectSingleNode("ns:Name", nsMgr);
            if (subNode != null)
            {
                _name = subNode.InnerText;
            }

            subNode = aNode.SelectSingleNode("ns:HintPath", nsMgr);
            if (subNode != null)
            {
                _hintPath = subNode.InnerText;
            }

            subNode = aNode.SelectSingleNode("ns:Project", nsMgr);
            if (subNode != null)
            {
                _projectGuid = subNode.InnerText;
            }

            subNode = aNode.SelectSingleNode("ns:Guid", nsMgr);
            if (subNode != null)
            {
                _guid = subNode.InnerText;
            }

            subNode = aNode.SelectSingleNode("ns:VersionMajor", nsMgr);
            if (subNode != null)
            {
                _versionMajor = subNode.InnerText;
            }

            subNode = aNode.SelectSingleNode("ns:VersionMinor", nsMgr);
            if (subNode != null)
            {
                _versionMinor = subNode.InnerText;
            }

            subNode = aNode.SelectSingleNode("ns:Lcid", nsMgr);
            if (subNode != null)
            {
                _lcid = subNode.InnerText;
            }

            subNode = aNode.SelectSingleNode("ns:WrapperTool", nsMgr);
            if (subNode != null)
            {
                _wrapperTool = subNode.InnerText;
            }

            if (_projectGuid != null && _projectGuid.Length > 0)
            {
                _type = ReferenceType.Project;
            }
            else if (_guid != null && _guid.Length > 0)
            {
                _type = ReferenceType.Com;
                _refPath = this.ResolveCOMReferencePath();
                _version = this.GetVersionFromRefPath(_refPath);
            }
            else if (_hintPath != null && this.HintPathResolved(aProject, _hintPath, false))
            {
                _type = ReferenceType.Assembly;
                _version = this.GetVersionFromRefPath(_refPath);
            }
            else
            {
                _type = ReferenceType.GAC;
                _refPath = ResolveAssemblyReferencePath(_name, _hintPath, false);
                _version = this.GetVersionFromRefPath(_refPath);
            }

            // Project references are never flagged here, because their output path is only known
            // after UpdateProjectReference.
            if (_type != ReferenceType.Project)
            {
                _errorLoading = (_refPath == null || _refPath.Length == 0 || !File.Exists(_refPath));
            }

            if (_errorLoading)
            {
                IHandledExceptionService exManager = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                exManager.LogHandler(String.Format(CultureInfo.InvariantCulture, "Error loading project reference: '{0}', _refPath:'{1}'",
                    _name, (null == _refPath)?"":_refPath));
            }
            else
            {
                if(_type == ReferenceType.Assembly || _type == ReferenceType.GAC)
                {
                    if (_name != null && _name.Length > 0)
                    {
                        int i = _name.IndexOf(",");
                        if (i > 0)
                        {
                            _name = _name.Substring(0, i);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds a reference from a file path. A path the project service accepts as a project
        /// file becomes a project reference taken from the open solution; any other existing file
        /// becomes an Assembly reference.
        /// </summary>
        public ProjectReference(IProject aProject, string aAssemblyPath)
        {
            _referenceResolved = true;
            IProjectService service = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));

            _project = aProject;
            if (aAssemblyPath != null)
            {
                if (File.Exists(aAssemblyPath))
                {
                    if (service.IsSupportedProject(aAssemblyPath))
                    {
                        _type = ReferenceType.Project;
                        _project = service.CurrentOpenSolution.GetProjectByProjectFileName(aAssemblyPath);
                        // When the solution has no project for that file, _project becomes null
                        // and the name is left empty.
                        _name = _project != null ? _project.Name : String.Empty;
                    }
                    else
                    {
                        _type = ReferenceType.Assembly;
                        _name = Path.GetFileNameWithoutExtension(aAssemblyPath);
                        _assemblyName = Path.GetFileName(aAssemblyPath);
                        _refPath = aAssemblyPath;
                        _version = this.GetVersionFromRefPath(_refPath);
                    }
                }
            }

            // When aAssemblyPath is null or missing, nothing above ran, so _refPath is still
            // empty. For any non-Project _type, this check then marks the reference as an error.
            if (_type != ReferenceType.Project)
            {
                _errorLoading = (_refPath == null || _refPath.Length == 0 || !File.Exists(_refPath));
            }

            if (_errorLoading)
            {
                IHandledExceptionService exManager = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                exManager.LogHandler(String.Format(CultureInfo.InvariantCulture, "Error loading project reference: '{0}', _refPath:'{1}'",
                    _name, (null == _refPath) ? string.Empty : _refPath));
            }
        }

        /// <summary>
        /// Reads an msbuild item through the helper's reflection calls. aNewStructureType chooses
        /// GetMetadataValue and UnevaluatedInclude instead of GetMetadata and Include, but only for
        /// Name and Project; the other metadata always goes through GetMetadata.
        /// </summary>
        public ProjectReference(IProject aProject, object aReference, ErrorReporting.MsBuildProjectHelper aBuildEngine, bool aNewStructureType)
        {
            _referenceResolved = true;
            _project = aProject;

            _name = aNewStructureType?
                aBuildEngine.InvokeMethod("GetMetadataValue", aReference, new object[] { "Name" }) as string:
                aBuildEngine.InvokeMethod("GetMetadata", aReference, new object[] { "Name" }) as string;
            // Without Name metadata, the item's include text becomes the name. That text may be a
            // full assembly name with version and culture parts.
            if (_name == null || _name.Length == 0)
            {
                _name = aNewStructureType?
                    ReflectionUtility.GetProperty("UnevaluatedInclude", aReference) as string:
                    aBuildEngine.GetProperty("Include", aReference) as string;
            }

            _hintPath = aBuildEngine.InvokeMethod("GetMetadata", aReference, new object[] { "HintPath" }) as string;

            _projectGuid = aNewStructureType?
                aBuildEngine.InvokeMethod("GetMetadataValue", aReference, new object[] { "Project" }) as string:
                aBuildEngine.InvokeMethod("GetMetadata", aReference, new object[] { "Project" }) as string;
            _guid = aBuildEngine.InvokeMethod("GetMetadata", aReference, new object[] { "Guid" }) as string;
            _versionMajor = aBuildEngine.InvokeMethod("GetMetadata", aReference, new object[] { "VersionMajor" }) as string;
            _versionMinor = aBuildEngine.InvokeMethod("GetMetadata", aReference, new object[] { "VersionMinor" }) as string;
            _lcid = aBuildEngine.InvokeMethod("GetMetadata", aReference, new object[] { "Lcid" }) as string;
            _wrapperTool = aBuildEngine.InvokeMethod("GetMetadata", aReference, new object[] { "WrapperTool" }) as string;

            if (_projectGuid != null && _projectGuid.Length > 0)
            {
                _type = ReferenceType.Project;
            }
            else if (_guid != null && _guid.Length > 0)
            {
                _type = ReferenceType.Com;
                _refPath = this.ResolveCOMReferencePath();
                _version = this.GetVersionFromRefPath(_refPath);
            }
            else if (!String.IsNullOrEmpty(_hintPath) && this.HintPathResolved(aProject, _hintPath, true))
            {
                _type = ReferenceType.Assembly;
                _version = this.GetVersionFromRefPath(_refPath);
            }
            else
            {
                _type = ReferenceType.GAC;
                _refPath = ResolveAssemblyReferencePath(_name, _hintPath, true);
                if (_refPath == null || _refPath.Length == 0)
                {
                    int i = _name.IndexOf(",");
                    if (i > 0)
                    {
                        string strDllOnly = _name.Substring(0, i);
                        _refPath = ResolveAssemblyReferencePath(strDllOnly, _hintPath, true);
                    }
                }
                _version = this.GetVersionFromRefPath(_refPath);
            }
            
            if(_type != ReferenceType.Project)
            {
                _errorLoading = (_refPath == null || _refPath.Length == 0 || !File.Exists(_refPath));
            }
            
            if (_errorLoading)
            {
                IHandledExceptionService exManager = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                exManager.LogHandler(String.Format(CultureInfo.InvariantCulture, "Error loading project reference: '{0}', _refPath:'{1}'",
                    _name, (null == _refPath) ? "" : _refPath));
            }
            else
            {
                // Trims the name to the part before its first comma, as the XML constructor does,
                // but only after a successful resolution.
                if (_type == ReferenceType.Assembly || _type == ReferenceType.GAC)
                {
                    if (_name != null && _name.Length > 0)
                    {
                        int i = _name.IndexOf(",");
                        if (i > 0)
                        {
                            _name = _name.Substring(0, i);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Wraps a web site reference without resolving it. The path is resolved lazily, and a
        /// reference backed by a project is renamed after that project.
        /// </summary>
        public ProjectReference(IProject aProject, AssemblyReference aReference)
        {
            _project = aProject;
            _name = aReference.Name;
            if (aReference.Project == null)
            {
                _type = ReferenceType.Assembly;
            }
            else
            {
                _type = ReferenceType.Project;
                _name = aReference.Project.Name;
            }
        }

        /// <summary>
        /// Reads a reference object entirely through reflection. Only the Caption,
        /// ReferencedFileNameFullPath, ReferenceType and ReferencedProjectName properties are used.
        /// </summary>
        public ProjectReference(IProject aProject, object aReference, uint aReferenceType, bool aNewStructure)
        {
            _project = aProject;

            _name = ReflectionUtility.GetProperty("Caption", aReference) as string;

            // When this property supplies a non-empty path, the lazy resolution in ReferencePath
            // and Version never runs, because it only runs while _refPath is empty.
            _refPath = ReflectionUtility.GetProperty("ReferencedFileNameFullPath", aReference) as string;

            object refType = ReflectionUtility.GetProperty("ReferenceType", aReference);
            if(null != refType)
            {
                // A ReferenceType value of 0 is taken as Assembly and 3 as Project. Any other
                // value, or a missing property, leaves _type at its default.
                if((int)refType == 0)
                    _type = ReferenceType.Assembly;
                else if ((int)refType == 3)
                {
                    _type = ReferenceType.Project;
                    _name = ReflectionUtility.GetProperty("ReferencedProjectName", aReference) as string;
                }
            }

            if (_type != ReferenceType.Project)
            {
                _errorLoading = (_refPath == null || _refPath.Length == 0 || !File.Exists(_refPath));
            }
            
            if (_errorLoading)
            {
                IHandledExceptionService exManager = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                exManager.LogHandler(String.Format(CultureInfo.InvariantCulture, "Error loading web reference: '{0}', _refPath:'{1}'",
                    _name, (null == _refPath) ? "" : _refPath));
            }
        }

        /// <summary>
        /// Fully qualified name of the assembly
        /// e.g. System.Xml or System.Xml.dll
        /// </summary>
        public string Name
        {
            get
            {
                return _name;
            }
        }

        /// <summary>
        /// Type of the assembly
        /// </summary>
        public ReferenceType ReferenceType
        {
            get
            {
                return _type;
            }
        }

        /// <summary>
        /// Absolute path to a reference
        /// </summary>
        public string ReferencePath
        {
            // First access may query the DTE project, so it can change Version, Error and
            // StrongName as a side effect.
            get
            {
                LazyResolveReference();
                return _refPath;
            }
        }

        /// <summary>
        /// Returns the DTE identity when one was read, and otherwise the name. LazyResolveReference
        /// tries this key first when it looks up the reference collection.
        /// </summary>
        public string Identity
        {
            get
            {
                if (_identity == null || _identity.Length == 0)
                {
                    return this.Name;
                }
                return _identity;
            }
        }

        /// <summary>
        /// Not resolved lazily: for references built from DTE objects, it only reflects the lookup
        /// after ReferencePath or Version has been read.
        /// </summary>
        public bool Error
        {
            get
            {
                return _errorLoading;
            }
        }

        /// <summary>
        /// Shares the lazy resolution with ReferencePath. The value is a file version string that
        /// has been shortened and made safe for use in a path.
        /// </summary>
        public string Version
        {
            get
            {
                LazyResolveReference();
                return _version;
            }
        }

        /// <summary>
        /// Stays empty except for web site references that LazyResolveReference has resolved.
        /// </summary>
        public string StrongName
        {
            get { return _strongName; }
        }

        public ClassListDictionary Classes
        {
            get
            {
                return _classes;
            }
            set
            {
                _classes = value;
            }
        }

        /// <summary>
        /// Resolves the path and version through the DTE project at most once. A language project's
        /// reference collection is tried first, and the web site's assembly references are scanned
        /// if that finds nothing. A miss in both is logged.
        /// </summary>
        private void LazyResolveReference()
        {
            // Runs only while unresolved and without a path. Constructors that already found a
            // path skip the DTE lookup entirely.
            if (!_referenceResolved && (_refPath == null || _refPath.Length == 0))
            {
                // The flag is set before any lookup, so a missing project or a failed lookup is
                // never retried on later reads.
                _referenceResolved = true;
                object referenceObject = null;

                EnvDTE.Project project = GetProject();
                if (project == null)
                {
                    return;
                }

                try
                {
                    if (project.Object is VSProject)
                    {
                        VSProject proj = (VSProject)project.Object;
                        if (proj != null)
                        {
                            VSLangProj.References refs = proj.References;
                            if (refs != null)
                            {
                                // Looks up by identity first and then by name. For example, a
                                // reference whose identity could not be read is looked up by its
                                // name twice.
                                referenceObject = refs.Item(Identity);
                                if (referenceObject == null)
                                {
                                    referenceObject = refs.Item(Name);
                                }

                                if (referenceObject != null)
                                {
                                    Reference reference = referenceObject as Reference;
                                    if (reference != null)
                                    {
                                        try
                                        {
                                            // Some references throw when Path is read. Their name
                                            // then stands in for the path, and the File.Exists
                                            // check below normally flags it as an error.
                                            _refPath = reference.Path;
                                        }
                                        catch (Exception)
                                        {
                                            _refPath = reference.Name;
                                        }

                                        _version = this.GetVersionFromRefPath(_refPath);

                                        // When the path gives no file version, the DTE's own
                                        // version string is used instead, after the same character
                                        // cleanup.
                                        if (_version == null || _version.Length == 0)
                                        {                           
                                            _version = GetVersionFromFileVersion(reference.Version);
                                        }
                                        
                                        if (_type != ReferenceType.Project)
                                        {
                                            _errorLoading = (_refPath == null || _refPath.Length == 0 || !File.Exists(_refPath));
                                        }

                                        if (_errorLoading)
                                        {
                                            UnhandledExceptionManager.LogHandler(String.Format(CultureInfo.InvariantCulture, "Error loading project reference: '{0}', _refPath:'{1}'",
                                                _name, (null == _refPath) ? "" : _refPath));
                                        }

                                        // The COM wrapper is released as soon as the values are
                                        // copied. Returning here keeps the web site branch from
                                        // running for a reference that was already found.
                                        MemoryUtil.ReleaseComObject<Reference>(ref reference);
                                        reference = null;
                                        return;
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    IHandledExceptionService exManager = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                    exManager.LogHandler("ResolveReferencePath exception: ");
                    exManager.LogExceptionHandler(e);
                }

                // Also reached when the first branch found an object that is not a Reference, or
                // when it threw, because both try blocks run in sequence.
                try
                {
                    if (project.Object is VsWebSite.VSWebSite)
                    {
                        VSWebSite webProject = (VSWebSite)project.Object;

                        if (webProject != null)
                        {
                            AssemblyReferences assemblies = webProject.AssemblyReferences;
                            if(null != assemblies)
                            {
                                // If reading Count throws, the count stays 0 and the loop is
                                // skipped. The collection is indexed from 1 up to Count inclusive.
                                int cnt = 0;
                                try
                                {
                                    cnt = assemblies.Count;
                                }
                                catch (Exception)
                                {
                                }
                                for (int i = 1; i <= cnt; i++)
                                {
                                    AssemblyReference webReference = null;
                                    try
                                    {
                                        webReference = assemblies.Item(i);
                                    }
                                    catch (Exception e)
                                    {
                                        UnhandledExceptionManager.LogExceptionHandler("ResolveReferencePath->VSWebSite->Item: ", e);
                                    }
                                    if (webReference != null)
                                    {
                                        // Ordinal, case-sensitive comparison with Name. The first
                                        // match ends the scan.
                                        if (String.Equals(webReference.Name, Name))
                                        {
                                            referenceObject = webReference;
                                            break;
                                        }
                                    }
                                }

                                AssemblyReference reference = referenceObject as AssemblyReference;
                                if (null != reference)
                                {
                                    try
                                    {
                                        _strongName = reference.StrongName;
                                    }
                                    catch (Exception)
                                    {
                                    }

                                    // The strong name, not the short name, goes to the cache
                                    // lookup, with the web reference's hint path tried first as a
                                    // direct file.
                                    _refPath = ResolveAssemblyReferencePath(_strongName, reference.HintPath, true);

                                    _version = this.GetVersionFromRefPath(_refPath);

                                    if (_type != ReferenceType.Project)
                                    {
                                        _errorLoading = (_refPath == null || _refPath.Length == 0 || !File.Exists(_refPath));
                                    }
                                    
                                    if (_errorLoading)
                                    {
                                        IHandledExceptionService exManager = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                                        exManager.LogHandler(String.Format(CultureInfo.InvariantCulture, "Error loading web reference: '{0}', StrongName:'{1}', _refPath:'{2}'",
                                            _name, (null == _strongName) ? "" : _strongName, (null == _refPath) ? "" : _refPath));
                                    }

                                    MemoryUtil.ReleaseComObject<AssemblyReference>(ref reference);
                                    reference = null;
                                }
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    IHandledExceptionService exManager = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                    exManager.LogHandler("ResolveReferencePath exception 2: ");
                    exManager.LogExceptionHandler(e);
                }

                // Logged only when neither branch found any reference object. A found object whose
                // path is missing was already reported above.
                if (referenceObject == null)
                {
                    IHandledExceptionService exManager = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                    exManager.LogHandler(String.Format(CultureInfo.InvariantCulture, "Error resolving reference: '{0}', _refPath:'{1}'",
                        _name, (null == _refPath) ? "" : _refPath));
                }
            }
        }

        /// <summary>
        /// Update the project reference by checking if a project reference still exists
        /// </summary>
        public void UpdateProjectReference()
        {
            // Check failures do not propagate. They are logged and turn into the Error flag.
            try
            {
                UpdateProjectReferenceByFileSystemCheck();
            }
            catch (Exception e)
            {
                IHandledExceptionService exManager = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                exManager.LogExceptionHandler(e);
                _errorLoading = true;
            }

            // Project references get their path from the project service, by project name, after
            // the check. This also applies when the check failed.
            if (_type == ReferenceType.Project)
            {
                IProjectService service = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
                _refPath = service.GetOutputAssemblyName(_name);
            }
        }

        /// <summary>
        /// Checks if a reference is used in another project of the current solution
        /// </summary>
        public bool UsedInOtherProjects()
        {
            // Each other project adds at most one match because of the inner break, so count only
            // says whether any project matched.
            int count = 0;
            IProjectService service = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
            ISolution solution = service.CurrentOpenSolution;
            if (solution != null)
            {
                ProjectListDictionary projects = solution.Projects;
                int n = projects.Count;
                for (int i = 0; i < n; i++)
                {
                    IProject project = projects[i];
                    // The owning project is skipped by reference identity, not by name.
                    if (project != null && !Object.ReferenceEquals(project, _project))
                    {
                        ProjectReferencesArray references = project.ReferencedAssemblies;
                        if (references != null)
                        {
                            int m = references.Count;
                            for (int j = 0; j < m; j++)
                            {
                                IProjectReference reference = references[j];
                                if (reference.Name != null)
                                {
                                    if (Name != null)
                                    {
                                        // Names match case-insensitively. For example,
                                        // "system.xml" matches "System.Xml".
                                        if (Name.Equals(reference.Name, StringComparison.OrdinalIgnoreCase))
                                        {
                                            // When this reference has a path, the other reference
                                            // must have the same path, compared
                                            // case-insensitively. That read may trigger the other
                                            // reference's lazy resolution. This side uses the raw
                                            // field, so it is not resolved first.
                                            if (_refPath != null)
                                            {
                                                if (reference.ReferencePath == null)
                                                {
                                                    continue;
                                                }
                                                if (!_refPath.Equals(reference.ReferencePath, StringComparison.OrdinalIgnoreCase))
                                                {
                                                    continue;
                                                }
                                                ++count;
                                                break;
                                            }
                                            else
                                            {
                                                ++count;
                                                break;
                                            }
                                        }	
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return (count > 0);
        }

        #region private methods
        /// <summary>
        /// Tries the hint path as given, then resolved against the project base directory, then
        /// against the base directory with a trailing separator ensured. On the first hit it sets
        /// _refPath and returns true.
        /// </summary>
        private bool HintPathResolved(IProject aProject, string aHintPath, bool aLogReferenceDetailsToOutput)
        {
            if (_hintPath != null && _hintPath.Length > 0)
            {
                // The guard and this existence test use the _hintPath field, while the rest of the
                // method works on the aHintPath argument. All callers in this class pass
                // _hintPath.
                if (File.Exists(_hintPath))
                {
                    _refPath = aHintPath;
                    return true;
                }

                string absPath = FileUtilityService.RelativeToAbsolutePath(aProject.BaseDirectory, aHintPath);
                if (null != absPath)
                {
                    if (absPath.Length > 0)
                    {
                        if (File.Exists(absPath))
                        {
                            _refPath = absPath;
                            return true;
                        }
                    }
                }

                if (aLogReferenceDetailsToOutput)
                {
                    UnhandledExceptionManager.LogHandler("HintPathResolved->related hintPath not found: project path: \"" + aProject.BaseDirectory + "\"; hintPath: \"" + aHintPath + "\"; absPath: \"" + absPath + "\"");
                }
                
                // The second attempt repeats the relative resolution with a trailing separator,
                // since the base directory may lack one.
                absPath = FileUtilityService.RelativeToAbsolutePath(FileUtilityService.EnsureTrailingSeparator(aProject.BaseDirectory), _hintPath);
                if (null != absPath)
                {
                    if (absPath.Length > 0)
                    {
                        if (File.Exists(absPath))
                        {
                            _refPath = absPath;
                            return true;
                        }
                    }
                }

                if (aLogReferenceDetailsToOutput)
                {
                    UnhandledExceptionManager.LogHandler("HintPathResolved->related hintPath (with separator) not found: project path: \"" + FileUtilityService.EnsureTrailingSeparator(aProject.BaseDirectory) + "\"; hintPath: \"" + aHintPath + "\"; absPath: \"" + absPath + "\"");
                }
            }
            return false;
        }

        /// <summary>
        /// Static resolution that returns an existing aFullPath unchanged, or otherwise the global
        /// assembly cache lookups for aName. It returns String.Empty, never null, when nothing
        /// resolves or aName is empty.
        /// </summary>
        private static string ResolveAssemblyReferencePath(string aName, string aFullPath, bool aLogReferenceDetailsToOutput)
        {
            if (aFullPath != null && aFullPath.Length > 0)
            {
                if (File.Exists(aFullPath))
                {
                    return aFullPath;
                }
                else
                {
                    if (aLogReferenceDetailsToOutput)
                    {
                        UnhandledExceptionManager.LogHandler("ResolveAssemblyFullPath -> fullPath was invalid: \"" + aFullPath + "\"");
                    }
                }
            }
            if (aName != null)
            {
                if (aName.Length > 0)
                {
                    string fullPath;
                    fullPath = null;
                    // Architecture-qualified names are probed in a fixed order: MSIL, x86, AMD64,
                    // then IA64. For example, "Foo" is first looked up as "Foo,
                    // processorArchitecture=MSIL".
                    if (fullPath == null) { fullPath = AssemblyCacheLookup.GetAssemblyPath(aName + ", processorArchitecture=MSIL", false); }
                    if (fullPath == null) { fullPath = AssemblyCacheLookup.GetAssemblyPath(aName + ", processorArchitecture=x86", false); }
                    if (fullPath == null) { fullPath = AssemblyCacheLookup.GetAssemblyPath(aName + ", processorArchitecture=AMD64", false); }
                    if (fullPath == null)
                    {
                        try
                        {
                            // This probe passes true as the second argument, and any exception
                            // from it is logged instead of propagating, so the unqualified lookup
                            // below still runs.
                            fullPath = AssemblyCacheLookup.GetAssemblyPath(aName + ", processorArchitecture=IA64", true);
                        }
                        catch (Exception e)
                        {
                            IHandledExceptionService exManager = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                            exManager.LogExceptionHandler(e);
                        }
                    }
                    if (fullPath == null)
                    {
                        // The plain name is the last attempt, so it is only used when no
                        // architecture-qualified form resolves.
                        fullPath = AssemblyCacheLookup.GetAssemblyPath(aName, false);
                    }

                    if (fullPath == null)
                    {
                        UnhandledExceptionManager.LogHandler("ResolveAssemblyFullPath -> The given assembly name or codebase was invalid (" + aName + ")");
                    }
                    if (fullPath == null)
                    {
                        fullPath = String.Empty;
                    }
                    return fullPath;
                }
            }
            return String.Empty;
        }

        /// <summary>
        /// Returns the cleaned, shortened file version of an existing file. A null, empty or
        /// missing path, or an unreadable version resource, gives an empty string.
        /// </summary>
        private string GetVersionFromRefPath(string aPath)
        {
            if (aPath != null)
            {
                if (aPath.Length > 0)
                {
                    if (File.Exists(aPath))
                    {
                        try
                        {
                            FileVersionInfo fileVersionInfo = FileVersionInfo.GetVersionInfo(aPath);
                            return GetVersionFromFileVersion(this.CreateShortVersionString(fileVersionInfo));
                        }
                        catch (Exception)
                        { }
                    }
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Checks on disk whether the reference can still be found, and adjusts _type and _refPath.
        /// It throws ApplicationException when nothing resolves, and UpdateProjectReference turns
        /// that into the Error flag.
        /// </summary>
        private void UpdateProjectReferenceByFileSystemCheck()
        {
            // Without an owning project, only an existing _refPath passes. An empty _refPath skips
            // this block and reaches the final throw.
            if (_project == null)
            {
                if (_refPath != null && _refPath.Length > 0)
                {
                    if (File.Exists(_refPath))
                    {
                        return;
                    }
                    throw new ApplicationException(String.Format("  error: Cannot find assembly reference '{0}'", _refPath));
                }
            }
            else
            {
                // A hint path that exists, taken directly or relative to the project directory,
                // turns any reference into an Assembly reference. It wins over the project GUID
                // checked next.
                if (_hintPath != null && _hintPath.Length > 0)
                {
                    if (File.Exists(_hintPath))
                    {
                        _type = ReferenceType.Assembly;
                        _refPath = _hintPath;
                        return;
                    }
                    string absPath = FileUtilityService.RelativeToAbsolutePath(FileUtilityService.EnsureTrailingSeparator(_project.BaseDirectory), _hintPath);

                    if (File.Exists(absPath))
                    {
                        _type = ReferenceType.Assembly;
                        _refPath = absPath;
                        return;
                    }
                }

                if (_projectGuid != null && _projectGuid.Length > 0)
                {
                    _type = ReferenceType.Project;
                    return;
                }
                
                // A COM reference needs all five descriptor fields before its interop path is
                // looked up. It passes only if that file exists.
                if (_wrapperTool != null && _wrapperTool.Length > 0
                    && _guid != null && _guid.Length > 0
                    && _versionMajor != null && _versionMajor.Length > 0
                    && _versionMinor != null && _versionMinor.Length > 0
                    && _lcid != null && _lcid.Length > 0)
                {
                    _type = ReferenceType.Com;
                    this._refPath = ResolveCOMReferencePath();
                    if (File.Exists(_refPath))
                    {
                        return;
                    }
                }
            }
            // The error names the assembly file name when one is known, and otherwise the
            // reference name.
            throw new ApplicationException(String.Format("  error: Cannot find assembly reference '{0}'",
                (_assemblyName.Length > 0 ? _assemblyName : _name)));
        }

        /// <summary>
        /// Finds the interop assembly for a COM reference. When the wrapper tool is "primary", the
        /// primary interop assembly name from the GUID is looked up in the cache first. Otherwise,
        /// or on a miss, each project configuration is searched until one returns a non-empty path.
        /// </summary>
        private string ResolveCOMReferencePath()
        {
            string tempPath = String.Empty;
            // This comparison is ordinal and case-sensitive, so "Primary" skips the cache lookup
            // and goes straight to the configuration search.
            if (String.Equals(_wrapperTool, "primary"))
            {
                tempPath = ResolveAssemblyReferencePath(new ErrorReporting.InteropNameResolver().GetPrimaryInteropAssemblyName(_guid), String.Empty, true);
            }
            if (tempPath == null || tempPath.Length == 0)
            {
                // Needs an owning project. It is called only from the XML and msbuild constructors
                // and from the file-system check when _project is non-null.
                ArrayList configurations = _project.Configurations;
                int n = configurations.Count;
                for (int i = 0; i < n; i++)
                {
                    IConfiguration configuration = (IConfiguration)configurations[i];
                    string outputFullPath = FileUtilityService.RelativeToAbsolutePath(_project.BaseDirectory, configuration.OutputPath);
                    // The intermediate folder is taken as obj\<configuration name> under the
                    // project directory. For example, configuration Debug gives <project
                    // dir>\obj\Debug.
                    string rootIL = FileUtilityService.RelativeToAbsolutePath(_project.BaseDirectory, "obj\\" + configuration.Name);
                    try
                    {
                        // A failure in one configuration is ignored so the next configuration can
                        // still be tried.
                        tempPath = new ErrorReporting.InteropNameResolver().FindInteropAssemblyPath(_project, _name, _guid, _wrapperTool, outputFullPath, rootIL);
                    }
                    catch
                    {}
                    if (tempPath != null)
                    {
                        if (tempPath.Length > 0)
                        {
                            return tempPath;
                        }
                    }
                }
            }
            return tempPath;
        }


        private string ResolveFullPath(string aInterOpString)
        {
            string[] _probableInterOps = aInterOpString.Split(',');
            if (_probableInterOps.Length < 4)
            {
                return _probableInterOps[0];
            }

            string aAssemblyName = _probableInterOps[0];
            string aVersion = _probableInterOps[1].Substring(_probableInterOps[1].IndexOf('=') + 1);
            string aPublicKeyToken = _probableInterOps[3].Substring(_probableInterOps[3].IndexOf('=') + 1);

            return FileUtilityService.RelativeToAbsolutePath(Environment.GetFolderPath(Environment.SpecialFolder.System),
                ".." + Path.DirectorySeparatorChar + "assembly" + Path.DirectorySeparatorChar +
                "GAC" + Path.DirectorySeparatorChar + 
                aAssemblyName + Path.DirectorySeparatorChar +
                aVersion + "__" + aPublicKeyToken + Path.DirectorySeparatorChar +
                aAssemblyName + ".dll");
        }

        /// <summary>
        /// Finds the DTE project by the owning project's file name. Any exception, including one
        /// from a null _project, is logged and gives null.
        /// </summary>
        private EnvDTE.Project GetProject()
        {
            try
            {
                return ProjectService.FindProjectByFileName(_project.FileName);
            }
            catch (Exception e)
            {
                IHandledExceptionService exManager = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                exManager.LogExceptionHandler(e);
            }
            return null;
        }

        /// <summary>
        /// Makes a version string usable inside a file name by replacing each invalid path or
        /// file-name character with '-'. For example, "1.0 a/b" becomes "1.0 a-b". Null gives an
        /// empty string.
        /// </summary>
        private static string GetVersionFromFileVersion(string fileVersion)
        {
            if (fileVersion == null)
            {
                return string.Empty;
            }

            char[] bad = Path.GetInvalidPathChars();
            if (bad != null)
            {
                foreach (char c in bad)
                {
                    if (fileVersion.IndexOf(c) >= 0)
                    {
                        fileVersion = fileVersion.Replace(c, '-');
                    }
                }
            }

            bad = Path.GetInvalidFileNameChars();
            if (bad != null)
            {
                foreach (char c in bad)
                {
                    if (fileVersion.IndexOf(c) >= 0)
                    {
                        fileVersion = fileVersion.Replace(c, '-');
                    }
                }
            }

            return fileVersion;
        }

        /// <summary>
        /// Keeps version strings short. A FileVersion longer than 25 characters is replaced by a
        /// non-empty ProductVersion, or cut to its first 25 characters when there is none.
        /// </summary>
        private string CreateShortVersionString(FileVersionInfo fileVersion)
        {
            string result = fileVersion.FileVersion;
            if (result != null && result.Length > 25)
            {
                if (fileVersion.ProductVersion != null)
                {
                    if (fileVersion.ProductVersion.Length > 0)
                    {
                        result = fileVersion.ProductVersion;
                        return result;
                    }
                }
                // Reached only when ProductVersion is null or empty. For example, a 30-character
                // FileVersion keeps characters 0 through 24.
                result = result.Substring(0, 25);
            }
            return result;
        }

        #endregion // private methods
    }
}
