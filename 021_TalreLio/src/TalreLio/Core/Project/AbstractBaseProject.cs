/*
 * Models one IDE project: it holds the project's files, references, imports, tag prefixes,
 * configurations and output settings, and reads or writes live settings through the EnvDTE
 * automation project found by this project's file name. Most properties return fields filled
 * elsewhere. SignAssembly, AssemblyOriginatorKeyFile and the values stored by CacheProperties
 * query the DTE project, and fall back to stored fields when no project is found or a
 * FileNotFoundException escapes. Web site projects fill imports and tag prefixes from web.config
 * XML, using namespace-aware XPath built by PrepareXPath. IsAspProject is worked out once and then
 * cached, and Clear empties the file list and drops most collections.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using System.Xml;

using EnvDTE;
using VsWebSite;
using VSLangProj;
using VSLangProj80;

using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using TalreLio.Core.Win32;
using TalreLio.Core.Project;
using TalreLio.Core.ExceptionHandling;

namespace TalreLio.Core.Project
{
  /// <summary>
  /// Serializable project base; IComparable orders projects by Name through CompareTo, which throws
  /// if either name is null.
  /// </summary>
  [Serializable]
  public abstract class AbstractBaseProject : IProject, IComparable
  {
    public abstract ProjectLanguage Language { get; }
    #region class fields
    /// <summary>
    /// Assembly names a subclass can use when it deals with references.
    /// </summary>
    protected const string MscorlibAssemblyName = "mscorlib";
    protected const string MsVBAssemblyName = "Microsoft.VisualBasic";

    protected string _baseDirectory = string.Empty;
    protected string _fileName = string.Empty;
    protected string _projectName = "New Project";
    protected string _projectGuid = string.Empty;
    protected string _projectUniqueName;
    protected CustomStringCollection _imports;
    protected CustomStringCollection _tagPrefixes;
    protected string _rootNamespace = string.Empty;
    protected bool _unsupported = false;
    protected bool _caseSensitive = false;

    protected string _assemblyName = string.Empty;
    protected ProjectOutputType _outputType = ProjectOutputType.Unknown;
    protected ArrayList _configurations = new ArrayList();
    protected ISolution _solution = null;
    protected ProjectFileListDictionary _projectFiles = new ProjectFileListDictionary();
    protected ProjectReferencesArray _referencedAssemblies;
    protected ProjectReferenceDictionary _referencedProjects = new ProjectReferenceDictionary();
    protected IConfiguration _activeConfiguration = null;
    protected ReferencesEvents _referenceEvents;
    protected ImportsEvents _importsEvents;
    protected string _signAssembly;
    protected AssemblyReferencesEvents _webReferencesEvents;

    /// <summary>
    /// Lazy cache pair for IsAspProject: once the init flag is set, _isAspProject is returned and
    /// the files are never scanned again, even after Clear.
    /// </summary>
    private bool _isAspProjectInit;
    private bool _isAspProject;
    private bool _wasParsed;
    /// <summary>
    /// Only the keys, which are project file names, are read here, by AssemblyAttributes; values
    /// come from the parser service on each read.
    /// </summary>
    private Hashtable _assemblyAttributesCache = new Hashtable();

    protected string _assemblyOriginatorKeyFile;
    protected string _documentationFile;
    protected string _startupObject;

    private bool _isInDeferredState;
    /// <summary>
    /// Kept upper-case; whether a lower-case ".aspx" matches depends on the comparer the shared
    /// cache was built with.
    /// </summary>
    private static readonly string[] _aspFileExtensions = { ".ASAX", ".ASHX", ".ASPX", ".ASMX", ".ASCX", ".MASTER" };
    /// <summary>
    /// Static, so every project instance shares it; InitAspFileCache rebuilds it on each first
    /// IsAspProject evaluation.
    /// </summary>
    private static CaseInsensitiveDictionary _aspFileCache =
      new CaseInsensitiveDictionary(
        StringUtilityService.DefaultCasingComparer);

    protected bool _isManaged = true;
    #endregion class fields

    #region properties
    public bool IsInDeferredState
    {
      get { return _isInDeferredState; }
      set { _isInDeferredState = value; }
    }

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
        // True only for the ASP.NET 5 add-in project subclass; SignAssembly also treats that
        // subclass specially.
        get { return this is LanguageBinding.WebvNextASPNET5AddInProject; }
    }

    public bool IsAspProject
    {
      get
      {
        if (_isAspProjectInit)
        {
          return _isAspProject;
        }
          // Rebuilds the shared extension cache before any lookup, so the checks below never run
          // against an empty cache.
          InitAspFileCache();
          var fileName = FileName;
          if (fileName != null)
          {
              if (fileName.Length > 0)
              {
                  // A web site's file name is its folder, with no extension; any other project
                  // is decided by its files below.
                  if (!Path.HasExtension(fileName))
                  {
                      _isAspProjectInit = true;
                      _isAspProject = true;
                      return true;
                  }
              }
          }
          if (_projectFiles != null)
        {
          // The first file that passes either extension check ends the scan; if none does, the
          // project is cached as non-ASP.
          for (int i = 0, count = _projectFiles.Count; i < count; i++)
          {
            var currentFileName = _projectFiles[i].FullName;
              if (currentFileName != null)
              {
                  // Direct hit: "Default.aspx" has the extension ".aspx", which is in the cache.
                  if (_aspFileCache.Contains(Path.GetExtension(currentFileName)))
                  {
                      _isAspProjectInit = true;
                      _isAspProject = true;
                      return true;
                  }

                  // Second check strips the last extension and tests the one before it, so
                  // code-behind files count: "Default.aspx.cs" loses ".cs", becomes "Default.aspx"
                  // and yields ".aspx".
                  var ext = Path.GetExtension(currentFileName);
                  if (ext != null)
                  {
                      if (ext.Length > 0)
                      {
                          // Skips names that are nothing but an extension, such as ".cs", where
                          // stripping would leave an empty string.
                          if (ext.Length < currentFileName.Length)
                          {
                              currentFileName = currentFileName.Substring(0,
                                  currentFileName.Length - ext.Length);
                              if (currentFileName != null)
                              {
                                  if (currentFileName.Length > 0)
                                  {
                                      if (_aspFileCache.Contains(Path.GetExtension(currentFileName)))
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

    public string DocumentationFile
    {
      get { return _documentationFile; }
      set { _documentationFile = value; }
    }

    public string StartupObject
    {
      get { return _startupObject; }
      set { _startupObject = value; }
    }

    public string RootNamespace
    {
      get { return _rootNamespace; }
    }

    public bool CaseSensitive
    {
      get { return _caseSensitive; }
    }

    public bool Unsupported
    {
      get { return _unsupported; }
    }

    /// <summary>
    /// Builds OutputPath + AssemblyName + extension, resolved against the base directory:
    /// OutputPath "bin\Debug\", assembly "Foo" and a Library give "bin\Debug\Foo.dll" under
    /// _baseDirectory. OutputPath must end with a separator, since the parts are joined with no
    /// separator in between.
    /// </summary>
    public string CompiledOutputName
    {
      get
      {
        if (ActiveConfiguration != null)
        {
          // Reads the field, not OutputType, so Unknown gives ".exe" until OutputType has been
          // read once and turned it into Library.
          string ext = _outputType == ProjectOutputType.Library ? ".dll" : ".exe";
          string compiledOutputName = ActiveConfiguration.OutputPath + _assemblyName + ext;
          return FileUtilityService.RelativeToAbsolutePath(_baseDirectory, compiledOutputName);
        }
        else
        {
          return string.Empty;
        }
      }
    }

    public string AssemblyName
    {
      get { return _assemblyName; }
    }

    public ProjectOutputType OutputType
    {
      get
      {
        // The getter changes state: a first read turns Unknown into Library for good, which also
        // changes CompiledOutputName from ".exe" to ".dll".
        if (_outputType == ProjectOutputType.Unknown)
        {
          _outputType = ProjectOutputType.Library;
        }
        return _outputType;
      }
    }

    public ArrayList Configurations
    {
      get { return _configurations; }
    }

    public string FileName
    {
      get { return _fileName; }
      set { _fileName = value; }
    }

    public IConfiguration ActiveConfiguration
    {
      get
      {
        // With no explicit active configuration, the first entry is returned without being stored;
        // with none at all, or after Clear has nulled the list, null is returned.
        if (_activeConfiguration == null)
        {
          if (_configurations != null)
          {
            if (_configurations.Count > 0)
            {
              return (IConfiguration)_configurations[0];
            }
          }
        }
        return _activeConfiguration;
      }
      set { _activeConfiguration = value; }
    }

    public string Guid
    {
      get { return _projectGuid; }
    }

    public CustomStringCollection Imports
    {
      get { return _imports; }
    }

    public CustomStringCollection TagPrefixes
    {
      get { return _tagPrefixes; }
    }

    public ProjectReferencesArray ReferencedAssemblies
    {
      get { return _referencedAssemblies; }
    }

    public ProjectReferenceDictionary ReferencedProjects
    {
      get { return _referencedProjects; }
    }

    public ISolution Solution
    {
      get { return _solution; }
    }

    public virtual void AfterProjectLoadComplete() {}

    public string BaseDirectory
    {
      get { return _baseDirectory; }
    }

    public string Name
    {
      get { return _projectName; }
      set { _projectName = value; }
    }

    /// <summary>
    /// Strips a trailing extension: "MyApp.csproj" becomes "MyApp". A name with no extension, or
    /// one that makes Path throw, is returned as it is.
    /// </summary>
    public string DisplayName
    {
      get
      {
        if (_projectName != null)
        {
          try
          {
            if (Path.GetExtension(_projectName).Length > 0)
            {
              return Path.GetFileNameWithoutExtension(_projectName);
            }
          }
          catch (Exception)
          {
          }
        }
        return _projectName;
      }
    }

    public ProjectFileListDictionary ProjectFiles
    {
      get { return _projectFiles; }
    }

    public Hashtable AssemblyAttributesCache
    {
      get { return _assemblyAttributesCache; }
    }

    /// <summary>
    /// Builds a new table on each read. Each cached file name maps to the assembly attributes of
    /// its parsed compilation unit, looked up by project name, and files with no attributes are
    /// left out.
    /// </summary>
    public Hashtable AssemblyAttributes
    {
      get
      {
        Hashtable result = new Hashtable();
        if (_assemblyAttributesCache != null)
        {
          IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
          foreach (string projectFileName in _assemblyAttributesCache.Keys)
          {
            ICompilationUnit cu = parserService.GetCompilationUnitFromProjectFileName(_projectName, projectFileName);
            if ((cu != null) &&
              (cu.AssemblyAttributes != null) &&
              (cu.AssemblyAttributes.Count > 0))
            {
              result.Add(projectFileName, cu.AssemblyAttributes);
            }
          }
        }
        return result;
      }
    }

    /// <summary>
    /// For the ASP.NET 5 add-in project, a stored value that parses as a bool wins. Any other
    /// project reads SignAssembly through DTE via ReadSignAssembly.
    /// </summary>
    public bool SignAssembly
    {
      get
      {
        try
        {
          if (this is LanguageBinding.WebvNextASPNET5AddInProject)
          {
            if (_signAssembly != null)
            {
              if (_signAssembly.Length > 0)
              {
                bool signedOverride = false;
                if (bool.TryParse(_signAssembly, out signedOverride))
                {
                  return signedOverride;
                }
              }
            }
          }
          return ReadSignAssembly();
        }
        catch (FileNotFoundException)
        {
          if (_signAssembly != null)
          {
            if (_signAssembly.Length > 0)
            {
              bool signedOverride = false;
              if (bool.TryParse(_signAssembly, out signedOverride))
              {
                return signedOverride;
              }
            }
          }
        }
        return false;
      }
      // Stores "True" or "False", which bool.TryParse reads back. It does not write to DTE;
      // SetSignAssembly does that.
      set
      {
        _signAssembly = value.ToString();
      }
    }

    public string AssemblyOriginatorKeyFile
    {
      // Prefers the DTE value and uses the stored field only when the lookup throws
      // FileNotFoundException; ReadAssemblyOriginatorKeyFile also uses it when no DTE project is
      // found.
      get
      {
        try
        {
          return ReadAssemblyOriginatorKeyFile();
        }
        catch (FileNotFoundException)
        {
          return _assemblyOriginatorKeyFile;
        }
      }
      set
      {
        _assemblyOriginatorKeyFile = value;
      }
    }

    public bool WasParsed
    {
      get { return _wasParsed; }
      set { _wasParsed = value; }
    }
    #endregion properties

    #region methods
    /// <summary>
    /// Removes every file that matches any of the patterns. A null pattern array or file list does
    /// nothing, and null file entries are never removed.
    /// </summary>
    public void FilterProjectFilesByPatterns(string[] patterns)
    {
      if (patterns == null)
      {
        return;
      }
      if (_projectFiles == null)
      {
        return;
      }
      int ptCount = patterns.Length;
      int projectFilesCount = _projectFiles.Count;
      var projectFilesToRemove = new List<int>(projectFilesCount);
      for (int i = 0; i < projectFilesCount; i++)
      {
        IProjectFile projectFile = _projectFiles[i];
        if (projectFile != null)
        {
          for (int j = 0; j < ptCount; j++)
          {
            // The first matching pattern is enough, so each index is added at most once, in
            // ascending order.
            if (projectFile.Match(patterns[j]))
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
          // All removals go through one RemoveMany call with the gathered indices rather than
          // being removed one by one inside the loop.
          _projectFiles.RemoveMany(projectFilesToRemove);
        }
        catch (Exception x)
        {
          UnhandledExceptionManager.LogExceptionHandler(x);
          UnhandledExceptionManager.LogHandler("RemoveMany diagnostic information:");
          // On failure, logs the indices as a comma list such as "2,5,9" after the exception
          // itself.
          var sb = new StringBuilder();
          foreach (int projectFileToRemove in projectFilesToRemove)
          {
            if (sb.Length > 0)
            {
              sb.Append(",");
            }
            sb.Append(projectFileToRemove);
          }
          UnhandledExceptionManager.LogHandler("projectFilesToRemove: " + sb);
        }
      }
    }

    /// <summary>
    /// Clears each file and then the list, and nulls imports, tag prefixes, configurations and
    /// event holders. Afterwards Configurations and ActiveConfiguration return null; the referenced
    /// assemblies and projects, and the IsAspProject cache, are kept.
    /// </summary>
    public virtual void Clear()
    {
      if (_projectFiles != null)
      {
        for (int i = _projectFiles.Count, j = 0; j < i; ++j)
        {
          var projectFile = _projectFiles[j];
          if (projectFile != null)
          {
            projectFile.Clear();
          }
        }
        _projectFiles.Clear();
      }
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
    /// Reads a named property from a DTE project object. Any non-project input, any lookup failure
    /// or any failed read gives null; COM references are released in finally, even on the early
    /// return.
    /// </summary>
    public static object GetPropertyFromProjectDTE(object projectObject, string propertyName)
    {
      var project = projectObject as EnvDTE.Project;
      if (project != null)
      {
          // Declared outside the try so the finally block can release whichever objects were
          // obtained.
          EnvDTE.Properties properties = null; properties = null;
        EnvDTE.Property property = null; property = null;
        try
        {
          try
          {
            properties = project.Properties;
          }
          catch (Exception x)
          {
            ((IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService))).
              LogExceptionHandler(x);
          }
          if (properties != null)
          {
            try
            {
              // Keyed lookup first. If it throws or gives null, the loop below scans by index and
              // compares names.
              property = properties.Item(propertyName);
            }
            catch (Exception)
            {
            }
            if (property == null)
            {
              try
              {
                // DTE collections are 1-based, so the scan runs from 1 up to and including Count.
                for (int count = properties.Count, i = 1; i <= count; i++)
                {
                  EnvDTE.Property property1 = properties.Item(i);
                  if (Equals(property1.Name, propertyName))
                  {
                    property = property1;
                    break;
                  }
                }
              }
              catch (Exception)
              {
              }
            }
            if (property != null)
            {
                object result = null;
              try
              {
                IPropertyService propertyService = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
                // Reads the value on the UI thread when the LoadProjectInUIThread setting is on,
                // with true passed as its default; otherwise it reads on the calling thread.
                if (propertyService != null &&
                  propertyService.GetProperty("LoadProjectInUIThread", true))
                {
                  ((UserInterfaceInvokerService)(ServiceManager.
                    Services.GetService(typeof(UserInterfaceInvokerService)))).
                    InvokeOnUserInterface(delegate { try { result = property.Value; } catch (Exception) { } });
                }
                else
                {
                  result = property.Value;
                }
                // Stays null if the delegate's read threw, since that exception is swallowed
                // inside the delegate.
                return result;
              }
              catch (Exception)
              {
              }
            }
          }
        }
        finally
        {
          MemoryUtil.ReleaseComObject(ref property);
          MemoryUtil.ReleaseComObject(ref properties);
        }
      }
      return null;
    }

    /// <summary>
    /// Resolves the DTE project by file name before reading; a FileNotFoundException from that
    /// lookup reaches the caller.
    /// </summary>
    public static object GetProperty(string fileName, string propertyName)
    {
      return GetPropertyFromProjectDTE(ProjectService.FindProjectByFileName(fileName), propertyName);
    }

    /// <summary>
    /// Only FileNotFoundException is turned into null here; other failures were already turned into
    /// null inside GetPropertyFromProjectDTE.
    /// </summary>
    public virtual object GetProperty(string propertyName)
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
    /// ReadPropertyFromActiveConfiguration already swallows errors once the project is found, so a
    /// FileNotFoundException can only come from the project lookup.
    /// </summary>
    public object GetPropertyFromActiveConfiguration(string propertyName)
    {
      try
      {
        return ReadPropertyFromActiveConfiguration(propertyName);
      }
      catch (FileNotFoundException)
      {
      }
      return null;
    }

    /// <summary>
    /// Only the value assignment is guarded. Failures in Properties or Item reach the caller, after
    /// finally releases the COM objects.
    /// </summary>
    public void SetProperty(string propertyName, object value)
    {
      EnvDTE.Project project = ProjectService.FindProjectByFileName(_fileName);
      if (project != null)
      {
          EnvDTE.Properties properties = null; properties = null;
        EnvDTE.Property property = null; property = null;
        try
        {
          properties = project.Properties;
          if (properties != null)
          {
            property = properties.Item(propertyName);
            if (property != null)
            {
              try
              {
                property.Value = value;
              }
              catch (Exception)
              {
              }
            }
          }
        }
        finally
        {
          MemoryUtil.ReleaseComObject(ref property);
          MemoryUtil.ReleaseComObject(ref properties);
        }
      }
    }

    /// <summary>
    /// Writes SignAssembly to DTE only; _signAssembly keeps its old value, which the ASP.NET 5
    /// add-in branch of SignAssembly may still prefer.
    /// </summary>
    public void SetSignAssembly(bool sign)
    {
      EnvDTE.Project project = ProjectService.FindProjectByFileName(_fileName);
      if (project != null)
      {
        EnvDTE.Property property = null;
        property = null;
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
          MemoryUtil.ReleaseComObject(ref property);
        }
      }
    }

    /// <summary>
    /// Any failure, including an unknown property, is swallowed, so a missing DTE project or a
    /// failed write leaves the setting unchanged without notice.
    /// </summary>
    public void SetAssemblyOriginatorKeyFile(string fileName)
    {
      EnvDTE.Project project = ProjectService.FindProjectByFileName(_fileName);
      if (project != null)
      {
          EnvDTE.Property property = null; property = null;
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
          MemoryUtil.ReleaseComObject(ref property);
        }
      }
    }

    /// <summary>
    /// Only add-in projects cache these. DocumentationFile is fetched only while it is null, and
    /// StartupObject is fetched again on every call.
    /// </summary>
    public void CacheProperties()
    {
      if (this is AbstractProjectAddIn)
      {
        if (_documentationFile == null)
        {
          _documentationFile = GetPropertyFromActiveConfiguration("DocumentationFile") as string;
        }
        _startupObject = GetProperty("StartupObject") as string;
      }
    }

    /// <summary>
    /// Replaces _imports with namespaces from the project's web.config, then adds those from the
    /// runtime's Config\web.config. A null document leaves _imports empty but not null.
    /// </summary>
    protected void LoadWebSiteImportsVS2005(XmlDocument document)
    {
      _imports = new CustomStringCollection();
      if (document != null)
      {
        LoadWebSiteImportsNamespaces(document, _imports);
        string webconfigName = Path.Combine(Path.Combine(RuntimeEnvironment.GetRuntimeDirectory(), "Config"), "web.config");
        if (webconfigName != null)
        {
          if (File.Exists(webconfigName))
          {
            var webConfigArchive = new XmlDocument();
            // A null XmlResolver stops the load from resolving external resources such as DTDs.
            webConfigArchive.XmlResolver = null;
            webConfigArchive.Load(webconfigName);
            if (webConfigArchive != null)
            {
              LoadWebSiteImportsNamespaces(webConfigArchive, _imports);
            }
          }
        }
      }
    }

    /// <summary>
    /// Replaces _tagPrefixes: the two standard "asp" entries come first, then "prefix;namespace"
    /// for each controls entry. The document must not be null.
    /// </summary>
    protected void LoadWebSiteTagPrefixes(XmlDocument document)
    {
      _tagPrefixes = new CustomStringCollection();
      AddStandardTagPrefixes(_tagPrefixes);

      if (document.DocumentElement != null)
      {
        XmlNamespaceManager nsmRequest = null;
        string xmlns = document.DocumentElement.GetAttribute("xmlns");
        if (xmlns != null)
        {
          // Binds "ns" to the root's default namespace, since XPath steps with no prefix never
          // match elements in a default namespace.
          nsmRequest = new XmlNamespaceManager(document.NameTable);
          nsmRequest.AddNamespace("ns", xmlns);
        }

        // Matches add elements at any depth, such as "//ns:system.web/ns:pages/ns:controls/ns:add"
        // when the manager exists.
        XmlNodeList xnlRequest = document.SelectNodes(PrepareXPath(nsmRequest, "system.web/pages/controls/add"), nsmRequest);
        if (xnlRequest != null)
        {
          int count = xnlRequest.Count;
          string tagPrefixTrimmed = null;
          string namespaceTrimmed = null;
          for (int i = 0; i < count; i++)
          {
            // Reset for each node, so one entry's values never carry over to the next.
            tagPrefixTrimmed = null;
            namespaceTrimmed = null;

            try
            {
              var node = xnlRequest[i];
              if (node.Attributes != null)
              {
                if (node.Attributes["tagPrefix"] != null &&
                  node.Attributes["tagPrefix"].InnerText != null)
                {
                  tagPrefixTrimmed = node.Attributes["tagPrefix"].InnerText.ToString();
                }

                if (node.Attributes["namespace"] != null &&
                  node.Attributes["namespace"].InnerText != null)
                {
                  namespaceTrimmed =
                    node.Attributes["namespace"].InnerText.ToString();
                }
              }
            }
            catch (Exception x)
            {
              ((IHandledExceptionService)ServiceManager.Services.
                GetService(typeof(IHandledExceptionService))).LogExceptionHandler(x);
            }
            // Entries with no namespace attribute, such as user controls declared by src, are
            // skipped; <add tagPrefix="ajax" namespace="X.Y"/> adds "ajax;X.Y".
            if (tagPrefixTrimmed != null &&
              namespaceTrimmed != null)
            {
              _tagPrefixes.Add(tagPrefixTrimmed + ";" + namespaceTrimmed);
            }
          }
        }
      }
    }

    private void AddStandardTagPrefixes(CustomStringCollection tagPrefixes)
    {
      tagPrefixes.Add("asp;System.Web.UI.WebControls");
      tagPrefixes.Add("asp;System.Web.UI.WebControls.WebParts");
    }

    /// <summary>
    /// True for .resx and .xsx files in any case. A null name makes the Equals call throw; the
    /// catch logs it and the method returns false.
    /// </summary>
    protected static bool IsExclude(string fileName)
    {
      try
      {
        string ext = Path.GetExtension(fileName);
        if (ext.Equals(".RESX", StringComparison.OrdinalIgnoreCase) ||
          ext.Equals(".XSX", StringComparison.OrdinalIgnoreCase))
        {
          return true;
        }
      }
      catch (Exception x)
      {
        UnhandledExceptionManager.LogExceptionHandler("IsExclude, file: \"" + fileName + "\" ", x);
      }
      return false;
    }
    #endregion methods

    #region implementation
    private static void InitAspFileCache()
    {
      // Clears the cache first so repeated calls don't Add duplicate keys.
      _aspFileCache.Clear();
      for (int i = 0, count = _aspFileExtensions.Length; i < count; i++)
      {
        string aspFileExtension = _aspFileExtensions[i];
        _aspFileCache.Add(aspFileExtension, aspFileExtension);
      }
    }

    /// <summary>
    /// With a DTE project, returns its key file, or an empty string if the read fails. With no
    /// project, returns the stored field.
    /// </summary>
    private string ReadAssemblyOriginatorKeyFile()
    {
      string fileName = String.Empty;
      EnvDTE.Project project = ProjectService.FindProjectByFileName(_fileName);
      if (project != null)
      {
        EnvDTE.Property property = null;
        try
        {
          property = project.Properties.Item("AssemblyOriginatorKeyFile");
          if (property != null)
          {
            fileName = (string)property.Value;
          }
        }
        catch
        {
        }
        finally
        {
          MemoryUtil.ReleaseComObject(ref property);
        }
      }
      else
      {
        fileName = _assemblyOriginatorKeyFile;
      }
      return fileName;
    }

    /// <summary>
    /// With a DTE project, any failure or null value gives false and never falls back to the stored
    /// string. With no project, "True" parses to true and an unparsable value gives false.
    /// </summary>
    private bool ReadSignAssembly()
    {
      EnvDTE.Project project = ProjectService.FindProjectByFileName(_fileName);
      if (project != null)
      {
        EnvDTE.Property property = null;
        try
        {
          property = project.Properties.Item("SignAssembly");
          if (property != null)
          {
            if (property.Value != null)
            {
              return (bool)property.Value;
            }
          }
        }
        catch
        {
        }
      }
      else if (_signAssembly != null)
      {
        if (_signAssembly.Length > 0)
        {
          try
          {
            return bool.Parse(_signAssembly);
          }
          catch (Exception)
          {
          }
        }
      }
      return false;
    }

    /// <summary>
    /// The debugger steps over this method. Any failure after the project is found returns null.
    /// </summary>
    [DebuggerStepThrough]
    private object ReadPropertyFromActiveConfiguration(string propertyName)
    {
      EnvDTE.Project project = ProjectService.FindProjectByFileName(_fileName);
      if (project != null)
      {
        try
        {
          EnvDTE.ConfigurationManager configurationManager = project.ConfigurationManager;
          if (configurationManager != null)
          {
            if (configurationManager.ActiveConfiguration != null)
            {
              if (configurationManager.ActiveConfiguration.Properties != null)
              {
                EnvDTE.Property prop = configurationManager.ActiveConfiguration.Properties.Item(propertyName);
                if (prop != null)
                {
                  return prop.Value;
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
    /// Adds each namespace attribute found under system.web/pages/namespaces to the given
    /// collection without clearing it, so successive documents add up.
    /// </summary>
    private void LoadWebSiteImportsNamespaces(XmlDocument document, CustomStringCollection imports)
    {
      if (document.DocumentElement != null)
      {
        XmlNamespaceManager nsmRequest = null;
        string xmlns = document.DocumentElement.GetAttribute("xmlns");
        if (xmlns != null)
        {
          nsmRequest = new XmlNamespaceManager(document.NameTable);
          nsmRequest.AddNamespace("ns", xmlns);
        }

        XmlNodeList xnlRequest = document.SelectNodes(PrepareXPath(nsmRequest, "system.web/pages/namespaces/add"), nsmRequest);
        if (xnlRequest != null)
        {
          for (int i = xnlRequest.Count, j = 0; j < i; j++)
          {
            string namespaceValue = null;
            try
            {
              // An add element with no namespace attribute throws here; it is logged and skipped.
              namespaceValue = xnlRequest[j].Attributes["namespace"].Value.ToString();
            }
            catch (Exception x)
            {
              ((IHandledExceptionService)ServiceManager.Services.
                GetService(typeof(IHandledExceptionService))).LogExceptionHandler(x);
            }
            if (namespaceValue != null)
            {
              imports.Add(namespaceValue);
            }
          }
        }
      }
    }

    /// <summary>
    /// Orders by Name with a case-sensitive, culture-sensitive string.Compare. A null argument or
    /// one that is not an IProject throws from the cast or member access; null names throw
    /// ArgumentNullException.
    /// </summary>
    int IComparable.CompareTo(object o)
    {
        string name = Name;
        string name1 = ((IProject)o).Name;
        if (name == null)
        {
            throw new ArgumentNullException("IComparable.CompareTo: projectObject1 name");
        }
        if (name1 == null)
        {
            throw new ArgumentNullException("IComparable.CompareTo: projectObject2 name");
        }
        return string.Compare(name, name1);
    }
    #endregion implementation

    /// <summary>
    /// Builds a descendant XPath. With a manager, "system.web/pages/namespaces/add" becomes
    /// "//ns:system.web/ns:pages/ns:namespaces/ns:add"; without one it becomes
    /// "//system.web/pages/namespaces/add".
    /// </summary>
    internal protected static string PrepareXPath(XmlNamespaceManager nsmRequest, string directiveXPath)
    {
      if (nsmRequest != null)
      {
        // Empty segments are dropped, so a doubled slash in the input turns into a single step
        // separator.
        string[] xpathItems = directiveXPath.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
        if (xpathItems != null)
        {
          for (int j = xpathItems.Length, i = 0; i < j; i++)
          {
            xpathItems[i] = "ns:" + xpathItems[i];
          }
          return "//" + string.Join("/", xpathItems);
        }
      }
      return "//" + directiveXPath;
    }
  }
}
