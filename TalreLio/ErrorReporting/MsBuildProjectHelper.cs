/*
 * Loads an MSBuild project file through reflection and reads properties, source files, references
 * and imports from it. No compile-time reference to Microsoft.Build is needed. Initialize builds a
 * project with the legacy Microsoft.Build.BuildEngine engine, and LoadProject builds one with
 * Microsoft.Build.Evaluation. The two locator methods find a suitable assembly, first in a given
 * or fixed install folder, then by strong name, then next to the runtime's core library. Every
 * later query goes through the single project object in _projectInstance via InvokeMethod and
 * GetProperty, so one of the two loaders must run first. Found files and references are added to
 * caller-supplied collections, and duplicates are skipped by full name or reference name.
 */
#region Using Directives

using Microsoft.Win32;

using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Project;
using TalreLio.Core.Services;
using TalreLio.Core.Utils;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Reflection;

#endregion

namespace ErrorReporting
{
  /// <summary>
  /// Provides compatibility with Microsoft.Build.
  /// </summary>
  internal sealed class MsBuildProjectHelper
  {
    /// <summary>
    /// Path handed to the MSBuild project constructor or Load call; fixed at construction and never
    /// changed.
    /// </summary>
    private string _projectFileName;
    /// <summary>
    /// Reflected MSBuild project object shared by every query method; it stays null until
    /// Initialize or LoadProject succeeds, and its concrete type depends on which loader ran.
    /// </summary>
    private object _projectInstance;
    /// <summary>
    /// Name-to-evaluated-value cache filled on the first GetCachedPropertyValue call. It is never
    /// cleared, so later SetPropertyValue calls are not reflected in it.
    /// </summary>
    private Dictionary<string, string> _nameValuePairs;

    /// <summary>
    /// Initializes a new <see cref="MsBuildProjectHelper"/> instance with the given project file name.
    /// </summary>
    /// <param name="projectFileName">The file name of the project file that shall be loaded.</param>
    /// <exception cref="ArgumentNullException"><paramref name="projectFileName"/> is <var>null</var>.</exception>
    public MsBuildProjectHelper(string projectFileName)
    {
      if (projectFileName == null)
        throw new ArgumentNullException("projectFileName");

      // Only the file name is stored here; nothing is loaded until Initialize or LoadProject is
      // called.
      _projectFileName = projectFileName;
      _nameValuePairs = new Dictionary<string, string>();
    }

    /// <summary>
    /// Initializes this <see cref="MsBuildProjectHelper"/> instance through the legacy Microsoft.Build.Engine API.
    /// </summary>
    /// <param name="activeProject">The active project.</param>
    /// <param name="msBuildPath">The folder that holds the MSBuild binaries.</param>
    public void Initialize(IProject activeProject, string msBuildPath)
    {
      // The locator may overwrite msBuildPath, and it sets it to null when the assembly did not
      // come from that folder, so the probe path below is only set for a folder that really held
      // the engine.
      Assembly msBuildAssembly = GetMsBuildEngineAssembly(ref msBuildPath);
      if (msBuildAssembly == null) throw new ArgumentNullException("MsBuildAssembly");
      if (!string.IsNullOrEmpty(msBuildPath))
      {
        if (Directory.Exists(msBuildPath))
        {
          // Lets AssemblyLoader look for dependent assemblies in the MSBuild folder. Unlike
          // LoadProject, this method neither hooks AssemblyResolve nor clears the path afterwards,
          // so the setting stays in place after return.
          AssemblyLoader.Instance.AdditionalPathes = new string[] { msBuildPath };
        }
      }

      // Directory of the runtime's core library, passed to the legacy Engine constructor as its
      // binaries path.
      string binPath = GetMsBuildPath();

      ((IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService))).LogHandler("MsBuildProjectHelper->Initialize: Using " + msBuildAssembly.FullName);

      // The project object needs an Engine instance as its only constructor argument, so the
      // engine must be created first.
      object engineInstance = Activator.CreateInstance(msBuildAssembly.GetType("Microsoft.Build.BuildEngine.Engine", false, false), new object[] { binPath });
      if (engineInstance == null) throw new ArgumentNullException("engineInstance");

      Type projectType = msBuildAssembly.GetType("Microsoft.Build.BuildEngine.Project", false, false);
      _projectInstance = Activator.CreateInstance(projectType, new object[] { engineInstance });
      if (_projectInstance == null) throw new ArgumentNullException("_projectInstance");

      // Parses the project file; parse or I/O errors from Load surface as exceptions raised
      // through reflection.
      object oLoad = InvokeMethod("Load", _projectInstance, new object[] { _projectFileName });
    }

    /// <summary>
    /// Loads the project through the Microsoft.Build.Evaluation API, trying several tools versions
    /// until a Project constructor succeeds. The resolve hook and probe paths exist only for the
    /// duration of this call.
    /// </summary>
    public void LoadProject(IProject activeProject, string msBuildPath)
    {
      AppDomain currentDomain = AppDomain.CurrentDomain;
      // Registered before the assembly is located so that Microsoft.Build's dependencies can be
      // resolved from AssemblyLoader's additional paths; the finally block removes it again.
      currentDomain.AssemblyResolve += new ResolveEventHandler(AssemblyLoader.Instance.AssemblyResolveEventHandler);

      try
      {
        // Also returns through msBuildPath the folder the assembly came from, or null when it was
        // loaded some other way.
        Assembly msBuildAssembly = GetMsBuildAssembly(ref msBuildPath);
        if (msBuildAssembly == null)
          throw new ArgumentNullException("MsBuildAssembly");

        if (!string.IsNullOrEmpty(msBuildPath))
        {
          if (Directory.Exists(msBuildPath))
          {
            AssemblyLoader.Instance.AdditionalPathes = new string[] { msBuildPath };
          }
        }

        Type projectCollectionType = msBuildAssembly.GetType("Microsoft.Build.Evaluation.ProjectCollection", false, false);
        UnhandledExceptionManager.LogHandler("MsBuildProjectHelper: create instance of Microsoft.Build.Evaluation.ProjectCollection");

        // A fresh ProjectCollection keeps this project apart from any other loaded projects and is
        // passed as the last constructor argument below.
        object pcInstance = Activator.CreateInstance(projectCollectionType);
        if (pcInstance == null)
          throw new ArgumentNullException("pcInstance");

        // Default tools version, used when the static Version property cannot be read.
        string version = "14.0";

        UnhandledExceptionManager.LogHandler("MsBuildProjectHelper: get Version property");
        object v = ReflectionUtility.RunStaticProperty("Version", projectCollectionType);
        if (v != null)
          version = v.ToString();

        if (!string.IsNullOrEmpty(version))
        {
          double msBuildVersion;
          // Only the major part is compared. For example, "16.0" gives 16, which is greater than
          // 14, so the version becomes "Current", while "14.0" gives 14 and is kept. A version
          // without a dot is parsed whole, and an unparsable one is left unchanged.
          if (version.IndexOf('.') > 0 ? double.TryParse(version.Substring(0, version.IndexOf('.')), out msBuildVersion) && msBuildVersion > 14.0 : double.TryParse(version, out msBuildVersion) && msBuildVersion > 14.0)
            version = "Current";
        }

        Type projectType = msBuildAssembly.GetType("Microsoft.Build.Evaluation.Project", false, false);
        try
        {
          // Constructor arguments are file name, global properties (none), tools version and
          // collection.
          _projectInstance = Activator.CreateInstance(projectType, new object[] { _projectFileName, null, version, pcInstance });
          UnhandledExceptionManager.LogHandler("MsBuildProjectHelper: create instance of Microsoft.Build.Evaluation.Project with version: " + version);
        }
        catch (Exception)
        {
          // Retry order for a dotted version, for example "14.0": major plus ".0", then "14.0",
          // then "Current". For a version without a dot, such as "Current", the order is "14.0"
          // and then "Current". An exception from the last attempt escapes to the caller.
          if (!string.IsNullOrEmpty(version) && version.IndexOf('.') > 0)
          {
            try
            {
              _projectInstance = Activator.CreateInstance(projectType, new object[] { _projectFileName, null, version.Substring(0, version.IndexOf('.')) + ".0", pcInstance });
              UnhandledExceptionManager.LogHandler("MsBuildProjectHelper: create instance of Microsoft.Build.Evaluation.Project with version: " + version.Substring(0, version.IndexOf('.')) + ".0");
            }
            catch (Exception)
            {
              try
              {
                _projectInstance = Activator.CreateInstance(projectType, new object[] { _projectFileName, null, "14.0", pcInstance });
                UnhandledExceptionManager.LogHandler("MsBuildProjectHelper: create instance of Microsoft.Build.Evaluation.Project with version: 14.0");
              }
              catch (Exception)
              {
                _projectInstance = Activator.CreateInstance(projectType, new object[] { _projectFileName, null, "Current", pcInstance });
                UnhandledExceptionManager.LogHandler("MsBuildProjectHelper: create instance of Microsoft.Build.Evaluation.Project with version: Current");
              }
            }
          }
          else
          {
            try
            {
              _projectInstance = Activator.CreateInstance(projectType, new object[] { _projectFileName, null, "14.0", pcInstance });
              UnhandledExceptionManager.LogHandler("MsBuildProjectHelper: create instance of Microsoft.Build.Evaluation.Project with version: 14.0");
            }
            catch (Exception)
            {
              _projectInstance = Activator.CreateInstance(projectType, new object[] { _projectFileName, null, "Current", pcInstance });
              UnhandledExceptionManager.LogHandler("MsBuildProjectHelper: create instance of Microsoft.Build.Evaluation.Project with version: Current");
            }
          }
        }

        // Covers a constructor that returned without creating an instance; the finally block still
        // runs.
        if (_projectInstance == null)
          throw new ArgumentNullException("_projectInstance");
      }
      finally
      {
        // Removing the handler and clearing AdditionalPathes also discards the folder that
        // GetMsBuildAssembly may have set from GetVS2017Path.
        currentDomain.AssemblyResolve -= new ResolveEventHandler(AssemblyLoader.Instance.AssemblyResolveEventHandler);
        if (AssemblyLoader.Instance.AdditionalPathes != null)
          AssemblyLoader.Instance.AdditionalPathes = null;
      }
    }

    /// <summary>
    /// Calls the project's GetConditionedPropertyValues method, a member of the legacy BuildEngine
    /// project created by Initialize. Returns null when no project is loaded or the result is not a
    /// string array.
    /// </summary>
    public string[] GetConditionedPropertyValues(string name)
    {
      if (_projectInstance != null)
      {
        return InvokeMethod("GetConditionedPropertyValues", _projectInstance, new object[] { name }) as string[];
      }
      return null;
    }

    /// <summary>
    /// Reads the ConditionedProperties dictionary from the Evaluation project created by
    /// LoadProject. Returns null if there is no project, the dictionary has another type, or the
    /// name is absent.
    /// </summary>
    public string[] GetConditionedPropertyValueList(string name)
    {
      if (_projectInstance != null)
      {
        // The cast to IDictionary<string, List<string>> yields null for any other dictionary
        // shape, which leads to the null return.
        IDictionary<string, List<string>> dict = ReflectionUtility.GetProperty("ConditionedProperties", _projectInstance) as IDictionary<string, List<string>>;
        if (dict != null)
        {
          if (dict.ContainsKey(name))
          {
            return dict[name].ToArray();
          }
        }
      }
      return null;
    }

    /// <summary>
    /// Looks up the name in EvaluatedProperties and returns the property's Value, or null if the
    /// collection or property is missing. GetProperty logs lookup failures instead of throwing
    /// them.
    /// </summary>
    public string GetEvaluatedPropertyValue(string name)
    {
      object ev = GetProperty("EvaluatedProperties", _projectInstance);
      if (ev != null)
      {
        object prop = InvokeMethod("get_Item", ev, new object[] { name });
        if (prop != null)
        {
          return GetProperty("Value", prop) as string;
        }
      }
      return null;
    }

    /// <summary>
    /// Same lookup as GetEvaluatedPropertyValue but reads FinalValue, and returns an empty string
    /// instead of null when nothing is found.
    /// </summary>
    public string GetFinalPropertyValue(string name)
    {
      object ev = GetProperty("EvaluatedProperties", _projectInstance);
      if (ev != null)
      {
        object prop = InvokeMethod("get_Item", ev, new object[] { name });
        if (prop != null)
        {
          return GetProperty("FinalValue", prop) as string;
        }
      }
      return string.Empty;
    }

    public string GetCachedPropertyValue(string name)
    {
      // The cache is filled only while empty. A project without properties is therefore re-read on
      // every call, and a filled cache is never refreshed.
      if (_nameValuePairs.Count == 0)
      {
        // Properties is read as an ICollection; if it is missing or has another type, nothing is
        // cached and the method returns an empty string.
        ICollection props = GetProperty("Properties", _projectInstance) as ICollection;
        if (props != null)
        {
          IEnumerator enumerator = props.GetEnumerator();
          try
          {
            while (enumerator.MoveNext())
            {
              object property = enumerator.Current;
              string n = (string)ReflectionUtility.GetProperty("Name", property);
              string v = (string)ReflectionUtility.GetProperty("EvaluatedValue", property);
              // Duplicate names keep the value seen last during enumeration.
              if (!_nameValuePairs.ContainsKey(n))
                _nameValuePairs.Add(n, v);
              else
                _nameValuePairs[n] = v;
            }
          }
          finally
          {
            // Non-generic IEnumerator is not IDisposable itself, so disposal is checked at run
            // time, as a foreach loop would do.
            var disposable = enumerator as IDisposable;
            if (disposable != null)
              disposable.Dispose();
          }
        }
      }

      if (_nameValuePairs.ContainsKey(name))
        return _nameValuePairs[name];

      // Unknown names give an empty string, not null.
      return string.Empty;
    }

    public void SetPropertyWithCondition(string propertyName, string unevaluatedValue)
    {
      // Three-argument SetProperty call, passing an empty string as the third argument.
      object prop = InvokeMethod("SetProperty", _projectInstance, new object[] { propertyName, unevaluatedValue, "" });
    }

    public void SetPropertyValue(string propertyName, string unevaluatedValue)
    {
      // Two-argument SetProperty call; the value is passed unevaluated, and the property cache
      // used by GetCachedPropertyValue is not updated.
      object prop = InvokeMethod("SetProperty", _projectInstance, new object[] { propertyName, unevaluatedValue });
    }

    /// <summary>
    /// Collects FinalItemSpec from each evaluated item whose Name is "Compile". Order of first
    /// appearance is kept and duplicates are dropped, and the result is an empty array when nothing
    /// matches.
    /// </summary>
    public string[] GetCompileItems()
    {
      StringCollection result = new StringCollection();
      IEnumerable files = GetProperty("EvaluatedItems", _projectInstance) as IEnumerable;
      if (files != null)
      {
        IEnumerator items = files.GetEnumerator();
        if (items != null)
        {
          while (items.MoveNext())
          {
            object item = items.Current;
            if (item != null)
            {
              if (GetProperty("Name", item) as string == "Compile")
              {
                var fileName = GetProperty("FinalItemSpec", item) as string;

                // Linear search in the StringCollection; a repeated spec such as two "a.cs" items
                // keeps only the first.
                int index = result.IndexOf(fileName);
                if (index < 0)
                  result.Add(fileName);
              }
            }
          }
        }
      }
      string[] props = new string[result.Count];
      result.CopyTo(props, 0);

      return props;
    }

    /// <summary>
    /// Adds each supported file from an indexed item collection to fileEntries. The full path is
    /// resolved against the project's base directory, while a non-empty Link metadata value
    /// replaces the name shown for the file.
    /// </summary>
    public void AddProjectFiles(MsBuildProject project, ProjectFileListDictionary fileEntries, object items)
    {
      if (items != null)
      {
        // If Count cannot be read, GetProperty returns null and the unboxing cast throws.
        int count = (int)GetProperty("Count", items);

        for (int i = 0; i < count; i++)
        {
          object item = InvokeMethod("get_Item", items, new object[] { i });
          if (item != null)
          {
            string fileName = GetProperty("FinalItemSpec", item) as string;
            // Relative specs such as "src\a.cs" become absolute under project.BaseDirectory; the
            // Link value below changes only the display name, never this path.
            string fileFullName = FileUtilityService.RelativeToAbsolutePath(project.BaseDirectory, fileName);

            string link = string.Empty;
            try
            {
              // A failure while reading Link metadata is ignored and the item spec is kept as the
              // name.
              link = InvokeMethod("GetEvaluatedMetadata", item, new object[] { "Link" }) as string;
            }
            catch
            {
            }

            if (link != null)
            {
              if (link.Length > 0)
              {
                fileName = link;
              }
            }

            IProjectService projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
            if (projectService.IsSupportedProjectFile(fileFullName))
            {
              ProjectFile file = new ProjectFile(project, fileName, fileFullName);
              // Entries are keyed by full path, so a file already added by an earlier item group
              // is not added again.
              if (!fileEntries.Contains(file.FullName))
                fileEntries.Add(file.FullName, file, true);
            }
          }
        }
      }
    }

    /// <summary>
    /// Fills fileEntries from the legacy evaluated item groups Compile, Content, Page and
    /// ApplicationDefinition, including items whose conditions are false.
    /// </summary>
    public void AddEvaluatedProjectFiles(MsBuildProject project, ProjectFileListDictionary fileEntries)
    {
      // Compile is read outside any try block, so a failure here reaches the caller. Because it
      // runs first, its entries win when later groups list the same file.
      object items = InvokeMethod("GetEvaluatedItemsByNameIgnoringCondition", _projectInstance, new object[] { "Compile" });
      AddProjectFiles(project, fileEntries, items);
      try
      {
        items = InvokeMethod("GetEvaluatedItemsByNameIgnoringCondition", _projectInstance, new object[] { "Content" });
        AddProjectFiles(project, fileEntries, items);
      }
      catch (Exception ex)
      {
        ((IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService))).LogExceptionHandler(ex);
      }

      // Page and ApplicationDefinition share one try block, so a failure on Page also skips
      // ApplicationDefinition; the exception is only logged.
      try
      {
        items = InvokeMethod("GetEvaluatedItemsByNameIgnoringCondition", _projectInstance, new object[] { "Page" });
        AddProjectFiles(project, fileEntries, items);
        items = InvokeMethod("GetEvaluatedItemsByNameIgnoringCondition", _projectInstance, new object[] { "ApplicationDefinition" });
        AddProjectFiles(project, fileEntries, items);
      }
      catch (Exception ex)
      {
        ((IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService))).LogExceptionHandler(ex);
      }
    }

    /// <summary>
    /// Same per-item rules as AddProjectFiles, for Evaluation API items: EvaluatedInclude gives the
    /// path and the Link value from GetMetadataValue gives the display name.
    /// </summary>
    public void AddProjectFilesFromItems(MsBuildProject project, ProjectFileListDictionary fileEntries, IEnumerable subItems)
    {
      if (subItems != null)
      {
        IEnumerator subIt = subItems.GetEnumerator();
        try
        {
          while (subIt.MoveNext())
          {
            object subItem = subIt.Current;
            // A null include would reach RelativeToAbsolutePath unchanged; the outcome depends on
            // that method.
            string fileName = ReflectionUtility.GetProperty("EvaluatedInclude", subItem) as string;
            string fileFullName = FileUtilityService.RelativeToAbsolutePath(project.BaseDirectory, fileName);
            string link = string.Empty;
            try
            {
              link = InvokeMethod("GetMetadataValue", subItem, new object[] { "Link" }) as string;
            }
            catch
            {
            }

            if (link != null)
            {
              if (link.Length > 0)
              {
                fileName = link;
              }
            }

            IProjectService projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
            if (projectService.IsSupportedProjectFile(fileFullName))
            {
              ProjectFile file = new ProjectFile(project, fileName, fileFullName);
              if (!fileEntries.Contains(file.FullName))
                fileEntries.Add(file.FullName, file, true);
            }
          }
        }
        finally
        {
          var disposable = subIt as IDisposable;
          if (disposable != null)
            disposable.Dispose();
        }
      }
    }

    /// <summary>
    /// Evaluation API counterpart of AddEvaluatedProjectFiles. It reads the same four item types
    /// through GetItemsIgnoringCondition and applies the same error handling and ordering.
    /// </summary>
    public void AddProjectItemFiles(MsBuildProject project, ProjectFileListDictionary fileEntries)
    {
      IEnumerable subItems = InvokeMethod("GetItemsIgnoringCondition", _projectInstance, new object[] { "Compile" }) as IEnumerable;
      AddProjectFilesFromItems(project, fileEntries, subItems);
      try
      {
        subItems = InvokeMethod("GetItemsIgnoringCondition", _projectInstance, new object[] { "Content" }) as IEnumerable;
        AddProjectFilesFromItems(project, fileEntries, subItems);
      }
      catch (Exception ex)
      {
        ((IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService))).LogExceptionHandler(ex);
      }
      try
      {
        subItems = InvokeMethod("GetItemsIgnoringCondition", _projectInstance, new object[] { "Page" }) as IEnumerable;
        AddProjectFilesFromItems(project, fileEntries, subItems);
        subItems = InvokeMethod("GetItemsIgnoringCondition", _projectInstance, new object[] { "ApplicationDefinition" }) as IEnumerable;
        AddProjectFilesFromItems(project, fileEntries, subItems);
      }
      catch (Exception ex)
      {
        ((IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService))).LogExceptionHandler(ex);
      }
    }

    /// <summary>
    /// Wraps each evaluated item of the given type in a ProjectReference. Project-to-project
    /// references go into projectEntries keyed by name, and all others are appended to
    /// referenceEntries.
    /// </summary>
    public void AddEvaluatedReferences(MsBuildProject project, ProjectReferencesArray referenceEntries, ProjectReferenceDictionary projectEntries, string referenceTypeName)
    {
      object items = InvokeMethod("GetEvaluatedItemsByNameIgnoringCondition", _projectInstance, new object[] { referenceTypeName });
      if (items != null)
      {
        int count = (int)GetProperty("Count", items);
        for (int i = 0; i < count; i++)
        {
          object item = InvokeMethod("get_Item", items, new object[] { i });
          if (item != null)
          {
            ProjectReference prjRef = new ProjectReference(project, item, this, false);
            // Only project references are de-duplicated; other references are added once per item,
            // so repeated items produce repeated entries.
            if (prjRef.ReferenceType.Equals(ReferenceType.Project))
            {
              if (!projectEntries.Contains(prjRef.Name))
                projectEntries.Add(prjRef.Name, prjRef);
            }
            else referenceEntries.Add(prjRef);
          }
        }
      }
    }

    /// <summary>
    /// Evaluation API version of AddEvaluatedReferences; it uses GetItems, which honours
    /// conditions, and passes true instead of false to ProjectReference.
    /// </summary>
    public void AddItemReferences(MsBuildProject project, ProjectReferencesArray referenceEntries, ProjectReferenceDictionary projectEntries, string referenceTypeName)
    {
      IEnumerable referencesSubItems = InvokeMethod("GetItems", _projectInstance, new object[] { referenceTypeName }) as IEnumerable;
      if (referencesSubItems != null)
      {
        IEnumerator referenceSubIt = referencesSubItems.GetEnumerator();
        try
        {
          while (referenceSubIt.MoveNext())
          {
            object referenceSubItem = referenceSubIt.Current;
            ProjectReference prjRef = new ProjectReference(project, referenceSubItem, this, true);
            if (prjRef.ReferenceType.Equals(ReferenceType.Project))
            {
              if (!projectEntries.Contains(prjRef.Name))
                projectEntries.Add(prjRef.Name, prjRef);
            }
            else referenceEntries.Add(prjRef);
          }
        }
        finally
        {
          var disposable = referenceSubIt as IDisposable;
          if (disposable != null)
            disposable.Dispose();
        }
      }
    }

    /// <summary>
    /// Appends the Include value of each evaluated "Import" item to result, skipping items whose
    /// Include is null or unreadable.
    /// </summary>
    public void GetEvaluatedImports(CustomStringCollection result)
    {
      object imports = InvokeMethod("GetEvaluatedItemsByNameIgnoringCondition", _projectInstance, new object[] { "Import" });
      if (imports != null)
      {
        int count = (int)GetProperty("Count", imports);
        for (int i = 0; i < count; i++)
        {
          object item = InvokeMethod("get_Item", imports, new object[] { i });
          if (item != null)
          {
            string include = GetProperty("Include", item) as string;
            if (include != null)
            {
              result.Add(include);
            }
          }
        }
      }
    }

    /// <summary>
    /// Evaluation API version that reads UnevaluatedInclude, so property references in the include
    /// are returned unexpanded.
    /// </summary>
    public void GetImports(CustomStringCollection result)
    {
      IEnumerable importsSubItems = InvokeMethod("GetItems", _projectInstance, new object[] { "Import" }) as IEnumerable;
      if (importsSubItems != null)
      {
        IEnumerator importSubIt = importsSubItems.GetEnumerator();
        try
        {
          while (importSubIt.MoveNext())
          {
            object importSubItem = importSubIt.Current;
            string include = GetProperty("UnevaluatedInclude", importSubItem) as string;
            if (include != null)
            {
              result.Add(include);
            }
          }
        }
        finally
        {
          var disposable = importSubIt as IDisposable;
          if (disposable != null)
            disposable.Dispose();
        }
      }
    }

    /// <summary>
    /// Calls a parameterless method by name; a null args array binds to the overload with no
    /// parameters.
    /// </summary>
    public object InvokeMethod(string method, object objInstance)
    {
      return InvokeMethod(method, objInstance, null);
    }

    /// <summary>
    /// Public-instance late-bound call on the object's runtime type. A null instance gives null,
    /// and missing members or exceptions thrown by the target propagate, wrapped as
    /// TargetInvocationException for the latter.
    /// </summary>
    public object InvokeMethod(string method, object objInstance, params object[] args)
    {
      if (objInstance != null)
      {
        Type type = objInstance.GetType();
        if (type != null)
        {
          return type.InvokeMember(method, BindingFlags.InvokeMethod, null, objInstance, args);
        }
      }
      return null;
    }

    /// <summary>
    /// Reads a property with no index arguments.
    /// </summary>
    public object GetProperty(string property, object objInstance)
    {
      return GetProperty(property, objInstance, null);
    }

    /// <summary>
    /// Unlike InvokeMethod, this swallows any failure, logs it and returns null, so callers cannot
    /// tell a missing property from a null value.
    /// </summary>
    public object GetProperty(string property, object objInstance, params object[] args)
    {
      if (objInstance != null)
      {
        Type type = objInstance.GetType();
        if (type != null)
        {
          try
          {
            return type.InvokeMember(property, BindingFlags.GetProperty, null, objInstance, args);
          }
          catch (Exception ex)
          {
            ((IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService))).LogHandler("Cannot get property \"" + property + "\" due to exception: " + ex.ToString());
          }
        }
      }
      return null;
    }

    private static string GetMSBuildPath(Assembly assembly)
    {
      return new Uri(assembly.CodeBase).LocalPath;
    }

    /// <summary>
    /// Folder that holds the core library of the running runtime. It serves as the legacy engine's
    /// binaries path and as the last place searched for MSBuild assemblies.
    /// </summary>
    private static string GetMsBuildPath()
    {
      return Path.GetDirectoryName(GetMSBuildPath(typeof(int).Assembly));
    }

    /// <summary>
    /// Finds Microsoft.Build.Engine.dll in four stages. It probes the given folder, or three fixed
    /// install folders when that one is missing, then loads by strong name from newest to oldest,
    /// then looks in the runtime folder. On return msBuildPath is the folder used, or null.
    /// </summary>
    private Assembly GetMsBuildEngineAssembly(ref string msBuildPath)
    {
      Assembly msBuildAssembly = null;

      if (string.IsNullOrEmpty(msBuildPath) || !Directory.Exists(msBuildPath))
      {
        // If the ProgramFiles(x86) variable is not defined, Path.Combine receives null and throws
        // ArgumentNullException.
        msBuildPath = Path.Combine(Environment.GetEnvironmentVariable("ProgramFiles(x86)"), @"Microsoft Visual Studio\2019\Community\MSBuild\Current\Bin");
        if (!Directory.Exists(msBuildPath))
        {
          msBuildPath = Path.Combine(Environment.GetEnvironmentVariable("ProgramFiles(x86)"), @"Microsoft Visual Studio\2019\Professional\MSBuild\Current\Bin");
          if (!Directory.Exists(msBuildPath))
          {
            msBuildPath = Path.Combine(Environment.GetEnvironmentVariable("ProgramFiles(x86)"), @"Microsoft Visual Studio\2019\Enterprise\MSBuild\Current\Bin");
          }
        }
      }
      if (!string.IsNullOrEmpty(msBuildPath))
      {
        if (Directory.Exists(msBuildPath))
        {
          string path = Path.Combine(msBuildPath, "Microsoft.Build.Engine.dll");
          if (File.Exists(path))
          {
            // LoadFile loads from this exact path rather than through normal binding.
            msBuildAssembly = Assembly.LoadFile(Path.GetFullPath(path));
            if (msBuildAssembly != null)
            {
              UnhandledExceptionManager.LogHandler("Loaded Microsoft.Build.Engine: " + msBuildAssembly.FullName);
              return msBuildAssembly;
            }
          }
        }
      }

      // Cleared so that callers do not treat a folder without the engine as a probe path.
      msBuildPath = null;
      Exception currentException = null;
      if (msBuildAssembly == null)
      {
        try
        {
          string clrVersion = Environment.Version.ToString(2);
          UnhandledExceptionManager.LogHandler("GetMsBuildEngineAssembly, clrVersion: " + clrVersion);
          // Strong-name versions 15.1, 14.0, 12.0 and 4.0 are tried only on runtime 4.0, newest
          // first, and each failure is remembered. Version 3.5 is then tried on any runtime, and
          // its exception is caught by the outer handler.
          if (clrVersion == "4.0")
          {
            try
            {
              msBuildAssembly = Assembly.Load("Microsoft.Build.Engine, Version=15.1.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a, processorArchitecture=MSIL");
            }
            catch (Exception e)
            {
              currentException = e;
            }
            if (msBuildAssembly == null)
            {
              try
              {
                msBuildAssembly = Assembly.Load("Microsoft.Build.Engine, Version=14.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a, processorArchitecture=MSIL");
              }
              catch (Exception e)
              {
                currentException = e;
              }
            }
            if (msBuildAssembly == null)
            {
              try
              {
                msBuildAssembly = Assembly.Load("Microsoft.Build.Engine, Version=12.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a, processorArchitecture=MSIL");
              }
              catch (Exception e)
              {
                currentException = e;
              }
            }
            if (msBuildAssembly == null)
            {
              try
              {
                msBuildAssembly = Assembly.Load("Microsoft.Build.Engine, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a, processorArchitecture=MSIL");
              }
              catch (Exception e)
              {
                currentException = e;
              }
            }
          }
          if (msBuildAssembly == null)
          {
            msBuildAssembly = Assembly.Load("Microsoft.Build.Engine, Version=3.5.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a, processorArchitecture=MSIL");
          }
        }
        catch (Exception exc)
        {
          currentException = exc;
        }
      }

      if (msBuildAssembly == null)
      {
        try
        {
          // GetAssemblyName throws when the file is missing, so this last attempt ends in the
          // catch below.
          var an = AssemblyName.GetAssemblyName(Path.Combine(GetMsBuildPath(), "Microsoft.Build.Engine.dll"));
          if (an != null)
            msBuildAssembly = Assembly.Load(an);
        }
        catch (Exception exc)
        {
          currentException = exc;
        }

        if (msBuildAssembly == null)
        {
          // Only the most recent failure is logged, and only when every attempt failed.
          if (currentException != null)
            UnhandledExceptionManager.LogExceptionHandler(currentException);
        }
      }

      return msBuildAssembly;
    }

    /// <summary>
    /// Counterpart of GetMsBuildEngineAssembly for Microsoft.Build.dll. Along the way it records
    /// the loaded version in TalreLio.Core.Constants.Version and may set
    /// AssemblyLoader.Instance.AdditionalPathes from the registry.
    /// </summary>
    private Assembly GetMsBuildAssembly(ref string msBuildPath)
    {
      Assembly msBuildAssembly = null;
      Exception currentException = null;

      if (string.IsNullOrEmpty(msBuildPath) || !Directory.Exists(msBuildPath))
      {
        msBuildPath = Path.Combine(Environment.GetEnvironmentVariable("ProgramFiles(x86)"), @"Microsoft Visual Studio\2019\Community\MSBuild\Current\Bin");
        if (!Directory.Exists(msBuildPath))
        {
          msBuildPath = Path.Combine(Environment.GetEnvironmentVariable("ProgramFiles(x86)"), @"Microsoft Visual Studio\2019\Professional\MSBuild\Current\Bin");
          if (!Directory.Exists(msBuildPath))
          {
            msBuildPath = Path.Combine(Environment.GetEnvironmentVariable("ProgramFiles(x86)"), @"Microsoft Visual Studio\2019\Enterprise\MSBuild\Current\Bin");
          }
        }
      }
      if (!string.IsNullOrEmpty(msBuildPath))
      {
        if (Directory.Exists(msBuildPath))
        {
          string path = Path.Combine(msBuildPath, "Microsoft.Build.dll");
          if (File.Exists(path))
          {
            msBuildAssembly = Assembly.LoadFile(Path.GetFullPath(path));
            if (msBuildAssembly != null)
            {
              UnhandledExceptionManager.LogHandler("Loaded Microsoft.Build: " + msBuildAssembly.FullName);
              return msBuildAssembly;
            }
          }
        }
      }

      msBuildPath = null;
      // A found folder is registered as a probe path before the strong-name loads, so the
      // AssemblyResolve handler hooked by LoadProject can look there.
      string vs2017Path = GetVS2017Path();
      if (!string.IsNullOrEmpty(vs2017Path))
      {
        string fullMsbuildPath = Path.Combine(vs2017Path, @"MSBuild\15.0\Bin\");
        if (Directory.Exists(fullMsbuildPath))
        {
          UnhandledExceptionManager.LogHandler("MsBuildProjectHelper: found msBuild15Path: " + fullMsbuildPath);
          AssemblyLoader.Instance.AdditionalPathes = new string[] { fullMsbuildPath };
        }
      }

      if (msBuildAssembly == null)
      {
        try
        {
          // Only the major runtime version is compared here, for example "4" for 4.0.30319, while
          // the full major.minor value is logged.
          string clrVersion = Environment.Version.ToString(1);
          UnhandledExceptionManager.LogHandler("GetMsBuildAssembly, clrVersion: " + Environment.Version.ToString(2));
          if (clrVersion == "4")
          {
            try
            {
              msBuildAssembly = Assembly.Load("Microsoft.Build, Version=15.1.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a, processorArchitecture=MSIL");
              if (msBuildAssembly != null)
              {
                UnhandledExceptionManager.LogHandler("MsBuildProjectHelper: loaded Microsoft.Build, Version=15.1.0.0");
              }
              TalreLio.Core.Constants.Version = "15.0";
            }
            catch (Exception e)
            {
              currentException = e;
            }
            if (msBuildAssembly == null)
            {
              try
              {
                msBuildAssembly = Assembly.Load("Microsoft.Build, Version=14.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a, processorArchitecture=MSIL");
                if (msBuildAssembly != null)
                {
                  UnhandledExceptionManager.LogHandler("MsBuildProjectHelper: loaded Microsoft.Build, Version=14.0.0.0");
                }
                TalreLio.Core.Constants.Version = "14.0";
              }
              catch (Exception e)
              {
                currentException = e;
              }
            }
            if (msBuildAssembly == null)
            {
              try
              {
                msBuildAssembly = Assembly.Load("Microsoft.Build, Version=12.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a, processorArchitecture=MSIL");
                if (msBuildAssembly != null)
                {
                  UnhandledExceptionManager.LogHandler("MsBuildProjectHelper: loaded Microsoft.Build, Version=12.0.0.0");
                }
                TalreLio.Core.Constants.Version = "12.0";
              }
              catch (Exception e)
              {
                currentException = e;
              }
            }
            if (msBuildAssembly == null)
            {
              try
              {
                msBuildAssembly = Assembly.Load("Microsoft.Build, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a, processorArchitecture=MSIL");
                if (msBuildAssembly != null)
                {
                  UnhandledExceptionManager.LogHandler("MsBuildProjectHelper: loaded Microsoft.Build, Version=4.0.0.0");
                }
                TalreLio.Core.Constants.Version = "11.0";
              }
              catch (Exception e)
              {
                currentException = e;
              }
            }
          }
        }
        catch (Exception exc)
        {
          currentException = exc;
        }
      }

      // There is no 3.5 fallback for Microsoft.Build; after the strong-name attempts only the
      // runtime folder remains.
      if (msBuildAssembly == null)
      {
        try
        {
          var an = AssemblyName.GetAssemblyName(Path.Combine(GetMsBuildPath(), "Microsoft.Build.dll"));
          if (an != null)
            msBuildAssembly = Assembly.Load(an);
        }
        catch (Exception exc)
        {
          currentException = exc;
        }

        if (msBuildAssembly == null)
        {
          if (currentException != null)
            UnhandledExceptionManager.LogExceptionHandler(currentException);
        }
      }

      return msBuildAssembly;
    }

    /// <summary>
    /// Returns the data of the registry value named "15.0" under the 32-bit SxS\VS7 key, which is
    /// used as an install root. It returns null when the key or value is absent, or after logging
    /// any exception.
    /// </summary>
    private static string GetVS2017Path()
    {
      try
      {
        RegistryKey vsReg = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\WOW6432node\Microsoft\VisualStudio\SxS\VS7", false);
        if (vsReg != null)
        {
          string[] valueNames = vsReg.GetValueNames();
          if (valueNames != null)
          {
            int l = valueNames.Length;
            // Scans the value names for an exact "15.0" match instead of reading it directly, so a
            // missing value simply falls through to null.
            for (int i = 0; i < l; i++)
            {
              string valueName = valueNames[i];
              if (valueName == "15.0")
                return (string)vsReg.GetValue(valueName);
            }
          }
        }
      }
      catch (Exception ex)
      {
        UnhandledExceptionManager.LogExceptionHandler("GetVS2017Path: ", ex);
      }
      return null;
    }
  }
}
