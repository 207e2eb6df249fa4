/*
 * Loads an MSBuild project file through reflection and exposes its properties, items, references
 * and imports to the rest of the application, with no compile-time reference to an MSBuild
 * assembly. A caller constructs the helper with a file name, then calls either Initialize, which
 * loads the older Microsoft.Build.BuildEngine object model, or LoadProject, which loads the
 * Microsoft.Build.Evaluation model. Both store the result in _projectInstance, which the other
 * instance members read. Access to that object goes through InvokeMethod, GetReflectionProperty or
 * ReflectionUtility, which bind members by name at runtime, so each query works only against the
 * model whose member names it uses. The Prerequisites region chooses which assembly version to
 * load, trying newer versions first and falling back to the runtime directory.
 */
namespace App.PropertyFiles
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Reflection;

    using Microsoft.Win32;

    using TalreLio.CodeObjectModel;
    using TalreLio.CodeObjectModel.Reflection;
    using TalreLio.Core.ExceptionHandling;
    using TalreLio.Core.Project;
    using TalreLio.Core.Services;
    using TalreLio.Core.Utils;

    /// <summary>
    /// Wraps one project file: the file name is fixed at construction and the loaded project object
    /// is kept for the life of the instance, so each project file needs its own helper.
    /// </summary>
    sealed class MsBuildProjectHelper
    {
        /// <summary>
        /// Passed unchanged to the project's Load method or constructor; the constructor rejects
        /// null, so both loaders can rely on it.
        /// </summary>
        string _projectFileName;
        // Microsoft.Build.BuildEngine.Project or Microsoft.Build.Evaluation.Project
        object _projectInstance;
        /// <summary>
        /// Cache from property name to evaluated value, filled by GetCachedProperty; nothing in
        /// this class clears it, so values read through it reflect the project as it was when the
        /// cache was filled.
        /// </summary>
        Dictionary<string, string> _evaluatedPropertiesList;
        public MsBuildProjectHelper(string projectFileName)
        {
            // Only null is rejected here; an empty or nonexistent path is accepted and surfaces
            // only when the project is loaded.
            if (projectFileName == null)
                throw new ArgumentNullException("projectFileName");
            this._projectFileName = projectFileName;
            this._evaluatedPropertiesList = new Dictionary<string, string>();
        }

        public void Initialize(IProject project)
        {
            // Null means every version probe in GetMsBuildEngineAssembly failed, and the last
            // error has already been logged there.
            Assembly msBuildAssembly = this.GetMsBuildEngineAssembly();
            if (msBuildAssembly == null)
                throw new InvalidOperationException("MsBuildAssembly");
            // The directory of the assembly that defines int, which is the running runtime's
            // directory, becomes the Engine constructor argument.
            string engineVersion = GetEngineAssemblyVerion();
            IHandledExceptionService exService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));

            exService.LogHandler("MsBuildProjectHelper->Initialize: Using " + msBuildAssembly.FullName);

            // create engine
            Type engineType = msBuildAssembly.GetType("Microsoft.Build.BuildEngine.Engine", false, false);
            // With throwOnError false, GetType yields null when the type is absent, and
            // CreateInstance then throws ArgumentNullException, so a missing type surfaces here.
            object engineInstance = Activator.CreateInstance(engineType, new object[] { engineVersion });
            if (engineInstance == null)
                throw new InvalidOperationException("engineInstance");
            // create project instance
            Type projectType = msBuildAssembly.GetType("Microsoft.Build.BuildEngine.Project", false, false);
            // Order matters: the Project needs the Engine, and Load needs the Project. Because the
            // field is set before Load runs, a throwing Load leaves it holding an unloaded
            // project.
            this._projectInstance = Activator.CreateInstance(projectType, new object[] { engineInstance });
            if (_projectInstance == null)
                throw new InvalidOperationException("_projectInstance");
            // load the project file
            object load = this.InvokeMethod("Load", _projectInstance, new object[] { _projectFileName });
        }

        /// <summary>
        /// Evaluation-model counterpart of Initialize: it temporarily hooks assembly resolution,
        /// loads Microsoft.Build, builds a ProjectCollection and constructs a Project for the file,
        /// retrying with simpler tools versions when the first constructor call throws.
        /// </summary>
        public void LoadProject(IProject project)
        {
            // adding the event here caused the initial load of the project with
            // non referenced dependant assemblies to be handled.
            AppDomain currentDomain = AppDomain.CurrentDomain;
            // Subscribed before the try so that the finally block always has a matching removal;
            // delegates compare by target and method, so the new delegate created there removes
            // this one.
            currentDomain.AssemblyResolve += new ResolveEventHandler(TalreLio.Core.Utils.AssemblyLoader.Instance.AssemblyResolveEventHandler);
            // When this is null or empty, AdditionalPathes is left unchanged and only the resolver
            // handler subscribed above is added.
            string msBuildPath = GetMSBuildPath();
            if (msBuildPath != null && msBuildPath.Length > 0)
            {
                // Example: a registry value of C:\Tools\ gives C:\Tools\MSBuild\15.0\Bin\; the
                // path is handed to the loader only if that directory exists.
                var msbuild15Path = System.IO.Path.Combine(msBuildPath, "MSBuild\\15.0\\Bin\\");
                if (System.IO.Directory.Exists(msbuild15Path))
                {
                    UnhandledExceptionManager.LogHandler("MsBuildProjectHelper: found msBuild15Path: " + msbuild15Path);
                    TalreLio.Core.Utils.AssemblyLoader.Instance.AdditionalPathes = new[] { msbuild15Path };
                }
            }
            try
            {
                // Besides loading Microsoft.Build, this records the chosen version in
                // TalreLio.Core.Constants.Version; null means no version could be loaded.
                Assembly msBuildAssembly = this.GetMsBuildAssembly();
                if (msBuildAssembly == null)
                    throw new InvalidOperationException("MsBuildAssembly");

                // create project collection
                Type collType = msBuildAssembly.GetType("Microsoft.Build.Evaluation.ProjectCollection", false, false);
                UnhandledExceptionManager.LogHandler("MsBuildProjectHelper: create instance of Microsoft.Build.Evaluation.ProjectCollection");
                // Built with the parameterless constructor; every Project constructor attempt
                // below receives this same collection.
                object pcInstance = Activator.CreateInstance(collType);
                if (pcInstance == null)
                    throw new InvalidOperationException("pcInstance");

                // get assembly version
                string version = "12.0";
                UnhandledExceptionManager.LogHandler("MsBuildProjectHelper: get Version property");
                // The default 12.0 is kept when this lookup yields null; otherwise its string form
                // is the first tools version tried.
                var vProp = ReflectionUtility.RunStaticProperty("Version", collType);
                if (vProp != null)
                    version = vProp.ToString();

                // create project for file version
                Type projType = msBuildAssembly.GetType("Microsoft.Build.Evaluation.Project", false, false);
                UnhandledExceptionManager.LogHandler("MsBuildProjectHelper: create instance of Microsoft.Build.Evaluation.Project with version: " + version);
                try
                {
                    // Arguments are file path, global properties (null here), tools version and
                    // project collection, in that order.
                    this._projectInstance = Activator.CreateInstance(projType, new object[] { _projectFileName, null, version, pcInstance });
                }
                catch (Exception)
                {
                    // retry with a tools version of the form "major.0", then with "12.0"
                    if (!string.IsNullOrEmpty(version))
                    {
                        if (version.IndexOf('.') > 0)
                        {
                            try
                            {
                                UnhandledExceptionManager.LogHandler(
                                   "MsBuildProjectHelper: create instance of Microsoft.Build.Evaluation.Project with version: " + version.Substring(0, version.IndexOf('.')) + ".0");
                                this._projectInstance = Activator.CreateInstance(projType, new object[] { _projectFileName, null, version.Substring(0, version.IndexOf('.')) + ".0", pcInstance });
                            }
                            catch (Exception)
                            {
                                UnhandledExceptionManager.LogHandler("MsBuildProjectHelper: create instance of Microsoft.Build.Evaluation.Project with version: " + "12.0");
                                // Last attempt; if this constructor also throws, the exception
                                // leaves LoadProject after the finally block has restored the
                                // resolver state.
                                this._projectInstance = Activator.CreateInstance(projType, new object[] { _projectFileName, null, "12.0", pcInstance });
                            }
                        }
                    }
                }

                if (_projectInstance == null)
                    throw new InvalidOperationException("_projectInstance");
            }
            finally
            {
                // Runs on success and failure alike, so the process-wide AssemblyResolve hook and
                // the loader's extra paths do not outlive this load.
                currentDomain.AssemblyResolve -= new ResolveEventHandler(TalreLio.Core.Utils.AssemblyLoader.Instance.AssemblyResolveEventHandler);
                if (TalreLio.Core.Utils.AssemblyLoader.Instance.AdditionalPathes != null)
                {
                    TalreLio.Core.Utils.AssemblyLoader.Instance.AdditionalPathes = null;
                }
            }
        }

        #region Project Properties

        /// <summary>
        /// corresponds to the Microsoft.Build.BuildEngine.Project -> GetConditionedPropertyValues(...) method
        /// </summary>
        /// <param name="conditionName"></param>
        /// <returns></returns>
        public string[] GetConditionedPropertyValues(string conditionName)
        {
            if (this._projectInstance != null)
            {
                // Yields null when the invoked method's result is not a string array; exceptions
                // from the invoked method propagate because InvokeMethod does not catch them.
                return this.InvokeMethod("GetConditionedPropertyValues", this._projectInstance, new object[] { conditionName }) as string[];
            }
            return null;
        }

        public string[] GetConditionedProperties(string name)
        {
            if (this._projectInstance != null)
            {
                // Maps a property name to the values it takes in conditions; a failed read, or a
                // dictionary of another type, gives null through the as cast.
                var conditionedProperties = ReflectionUtility.GetProperty("ConditionedProperties", this._projectInstance) as IDictionary<string, List<string>>;
                if (conditionedProperties != null)
                {
                    if (conditionedProperties.ContainsKey(name))
                    {
                        // ToArray returns a copy, so callers cannot change the list held by the
                        // project object.
                        return conditionedProperties[name].ToArray();
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// get the evaluated value of a project name as used in the Eval target
        /// </summary>
        public string GetEvaluatedPropertyValue(string name)
        {
            // No check on _projectInstance is needed, because GetReflectionProperty returns null
            // for a null owner, so the method returns null before any project is loaded.
            object evaluatedProperties = GetReflectionProperty("EvaluatedProperties", this._projectInstance);
            if (evaluatedProperties != null)
            {
                // get_Item is the indexer's getter, so this reads evaluatedProperties[name]; an
                // exception from it propagates to the caller.
                object item = this.InvokeMethod("get_Item", evaluatedProperties, new object[] { name });
                if (item != null)
                {
                    return this.GetReflectionProperty("Value", item) as string;
                }
            }
            // A missing property gives null here, whereas GetFinalPropertyValue returns an empty
            // string for the same case.
            return null;
        }

        /// <summary>
        /// gets the final value of an evaluated property
        /// </summary>
        public string GetFinalPropertyValue(string name)
        {
            object evaluatedProperties = GetReflectionProperty("EvaluatedProperties", this._projectInstance);
            if (evaluatedProperties != null)
            {
                object item = this.InvokeMethod("get_Item", evaluatedProperties, new object[] { name });
                if (item != null)
                {
                    // Reads FinalValue instead of Value; otherwise the lookup matches
                    // GetEvaluatedPropertyValue.
                    return this.GetReflectionProperty("FinalValue", item) as string;
                }
            }
            return String.Empty;
        }

        /// <summary>
        /// Retrieve the evaluated value of a project property. If the property is evaluated for the first time, 
        /// all project properties are retrieved with a single call.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public string GetCachedProperty(string name)
        {
            // The cache is filled only while it is empty. If the project has no properties, or
            // Properties cannot be read, the list stays empty and the next call queries the
            // project again.
            if (this._evaluatedPropertiesList.Count == 0)
            {
                ICollection properties = this.GetReflectionProperty("Properties", this._projectInstance) as ICollection;
                if (properties != null)
                {
                    foreach (object o in properties)
                    {
                        // The direct string casts throw InvalidCastException if either read
                        // returns a non-string object.
                        string propName = (string)ReflectionUtility.GetProperty("Name", o);
                        string propValue = (string)ReflectionUtility.GetProperty("EvaluatedValue", o);
                        // A name seen twice keeps the value of its last occurrence in enumeration
                        // order.
                        if (!_evaluatedPropertiesList.ContainsKey(propName))
                        {
                            this._evaluatedPropertiesList.Add(propName, propValue);
                        }
                        else
                        {
                            this._evaluatedPropertiesList[propName] = propValue;
                        }
                    }
                }
            }

            if (this._evaluatedPropertiesList.ContainsKey(name))
            {
                return this._evaluatedPropertiesList[name];
            }
            // A name not in the cache yields an empty string, not null, so callers cannot tell a
            // missing property from an empty one.
            return String.Empty;
        }

        /// <summary>
        /// Unconditionally sets the supplied property in the msbuild project with a value extracted from the CodeDOM represenation of this project.
        /// </summary>
        /// <returns>coresponds to method SetProperty(String name, String value, String condition) from the object model</returns>
        public void SetProperty(string name, string value)
        {
            // The empty third argument is the condition, so the value is set without one; the
            // return value is discarded and exceptions from the invoked method propagate.
            object tmp = this.InvokeMethod("SetProperty", this._projectInstance, new object[] { name, value, "" });
        }

        /// <summary>
        /// Unconditionally sets the supplied property in the msbuild project with a value extracted from the CodeDOM represenation of this project.
        /// </summary>
        /// <returns>coresponds to method SetProperty(String name, String value) from the object model</returns>
        public void SetPropertyValue(string name, string value)
        {
            // The two-argument call selects the SetProperty overload taking only name and value,
            // because InvokeMember matches overloads by argument count and types.
            object tmp = this.InvokeMethod("SetProperty", this._projectInstance, new object[] { name, value });
        }

        #endregion // Project Properties

        #region Project Items

        /// <summary>
        /// Get the file names of the evaluated Compile items.
        /// </summary>
        public string[] GetCompileItems()
        {
            // StringCollection accepts null, so an item whose FinalItemSpec cannot be read still
            // adds a null entry to the result.
            StringCollection array = new StringCollection();
            IEnumerable ienum = this.GetReflectionProperty("EvaluatedItems", this._projectInstance) as IEnumerable;
            if (ienum != null)
            {
                IEnumerator enumerator = ienum.GetEnumerator();
                if (enumerator != null)
                {
                    while (enumerator.MoveNext())
                    {
                        object projectItem = enumerator.Current;

                        if (projectItem != null)
                        {
                            string reference = this.GetReflectionProperty("Name", projectItem) as string;
                            // string.Equals is ordinal and case-sensitive, so only items named
                            // exactly Compile are kept.
                            if (string.Equals(reference, "Compile"))
                            {
                                int index = array.Add(this.GetReflectionProperty("FinalItemSpec", projectItem) as string);
                            }
                        }
                    }
                }
            }

            // The result is an empty array, never null, when EvaluatedItems is unreadable or holds
            // no Compile items.
            string[] items = new string[array.Count];
            array.CopyTo(items, 0);
            return items;
        }

        /// <summary>
        /// delivers evaluated project items, mostly used for files
        /// </summary>
        /// <param name="project"></param>
        /// <param name="list"></param>
        /// <param name="fileItems"></param>
        public void AddProjectFiles(MsBuildProjectBase project, ProjectFileListDictionary list, object fileItems)
        {
            if (fileItems == null)
                return;
            // fileItems must expose an int Count. If Count cannot be read, GetReflectionProperty
            // returns null, and unboxing that null throws.
            int i = (int)this.GetReflectionProperty("Count", fileItems);
            int j = 0;
            while (j < i)
            {
                // Items are fetched by index through the indexer getter, from 0 to Count - 1.
                object projectItem = this.InvokeMethod("get_Item", fileItems, new object[] { j });
                if (projectItem != null)
                {
                    string sFileName = this.GetReflectionProperty("FinalItemSpec", projectItem) as string;
                    // The absolute path always comes from the include spec, before any Link
                    // override, so the file on disk is located even when Link replaces the name.
                    string absSrcFileName = FileUtilityService.RelativeToAbsolutePath(project.BaseDirectory, sFileName);
                    string linkfilename = string.Empty;
                    try
                    {
                        // Any failure while reading Link metadata is swallowed, and the include
                        // spec stays as the name.
                        linkfilename = this.InvokeMethod("GetEvaluatedMetadata", projectItem, new object[] { "Link" }) as string;
                    }
                    catch
                    {
                    }

                    if (linkfilename != null)
                    {
                        if (linkfilename.Length > 0)
                        {
                            sFileName = linkfilename;
                        }
                    }

                    IProjectService projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
                    // Files the project service does not support are skipped entirely.
                    if (projectService.IsSupportedProjectFile(absSrcFileName))
                    {
                        ProjectFile lf = new ProjectFile(project, sFileName, absSrcFileName);
                        // Entries are keyed by the ProjectFile's FullName and an existing key
                        // keeps its first entry, so an item listed under two item types is added
                        // once.
                        if (!list.Contains(lf.FullName))
                        {
                            list.Add(lf.FullName, lf, true);
                        }
                    }
                }

                j++;
            }
        }


        public void LoadProjectFiles(MsBuildProjectBase project, ProjectFileListDictionary list)
        {
            // Compile items are read outside any try block, so a failure here propagates to the
            // caller, while failures for Content, Page and ApplicationDefinition are logged and
            // skipped.
            object fileitems = this.InvokeMethod("GetEvaluatedItemsByNameIgnoringCondition", this._projectInstance, new object[] { "Compile" });
            AddProjectFiles(project, list, fileitems);

            try
            {
                fileitems = this.InvokeMethod("GetEvaluatedItemsByNameIgnoringCondition", this._projectInstance, new object[] { "Content" });
                AddProjectFiles(project, list, fileitems);
            }
            catch (Exception ex)
            {
                IHandledExceptionService exService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                exService.LogExceptionHandler(ex);
            }

            try
            {
                // Page and ApplicationDefinition share one try block, so an exception while
                // reading Page items also skips ApplicationDefinition.
                fileitems = this.InvokeMethod("GetEvaluatedItemsByNameIgnoringCondition", this._projectInstance, new object[] { "Page" });
                AddProjectFiles(project, list, fileitems);

                fileitems = this.InvokeMethod("GetEvaluatedItemsByNameIgnoringCondition", this._projectInstance, new object[] { "ApplicationDefinition" });
                AddProjectFiles(project, list, fileitems);
            }
            catch (Exception ex)
            {
                IHandledExceptionService exService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                exService.LogExceptionHandler(ex);
            }
        }


        /// <summary>
        /// Evaluation-model counterpart of AddProjectFiles: items arrive as an enumerable, the name
        /// comes from EvaluatedInclude and the link from GetMetadataValue, while filtering and
        /// duplicate handling stay the same.
        /// </summary>
        public void AddProjectFilesFromEnumerable(MsBuildProjectBase project, ProjectFileListDictionary list, IEnumerable EnumerableFileItems)
        {
            if (EnumerableFileItems == null)
                return;

            foreach (object item in EnumerableFileItems)
            {
                string sFileName = ReflectionUtility.GetProperty("EvaluatedInclude", item) as string;
                string absSrcFileName = FileUtilityService.RelativeToAbsolutePath(project.BaseDirectory, sFileName);
                string linkfilename = string.Empty;
                try
                {
                    // An exception from GetMetadataValue is swallowed, leaving linkfilename empty
                    // so the include text is used as the name.
                    linkfilename = this.InvokeMethod("GetMetadataValue", item, new object[] { "Link" }) as string;
                }
                catch
                {
                }

                if (linkfilename != null)
                {
                    if (linkfilename.Length > 0)
                    {
                        sFileName = linkfilename;
                    }
                }
                IProjectService projectService= (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
                if (projectService.IsSupportedProjectFile(absSrcFileName))
                {
                    var projectFile = new ProjectFile(project, sFileName, absSrcFileName);
                    if (!list.Contains(projectFile.FullName))
                    {
                        list.Add(projectFile.FullName, projectFile, true);
                    }
                }
            }
        }


        public void LoadProjectFilesIgnoringCondition(MsBuildProjectBase project, ProjectFileListDictionary list)
        {

            // Items are requested ignoring their conditions, so condition-excluded files are still
            // listed; a result that is not enumerable becomes null and adds nothing.
            IEnumerable EnumerableFileItems = this.InvokeMethod("GetItemsIgnoringCondition", this._projectInstance, new object[] { "Compile" }) as IEnumerable;
            AddProjectFilesFromEnumerable(project, list, EnumerableFileItems);

            try
            {
                EnumerableFileItems = this.InvokeMethod("GetItemsIgnoringCondition", this._projectInstance, new object[] { "Content" }) as IEnumerable;
                AddProjectFilesFromEnumerable(project, list, EnumerableFileItems);
            }
            catch (Exception ex)
            {
                IHandledExceptionService exService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                exService.LogExceptionHandler(ex);
            }

            try
            {
                EnumerableFileItems = this.InvokeMethod("GetItemsIgnoringCondition", this._projectInstance, new object[] { "Page" }) as IEnumerable;
                AddProjectFilesFromEnumerable(project, list, EnumerableFileItems);

                EnumerableFileItems = this.InvokeMethod("GetItemsIgnoringCondition", this._projectInstance, new object[] { "ApplicationDefinition" }) as IEnumerable;
                AddProjectFilesFromEnumerable(project, list, EnumerableFileItems);
            }
            catch (Exception ex)
            {
                IHandledExceptionService exService= (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                exService.LogExceptionHandler(ex);
            }
        }



        /// <summary>
        /// Delivers Project Items , mostly used for project references
        /// </summary>
        public void AddProjectReferences(MsBuildProjectBase project, ProjectReferencesArray list, ProjectReferenceDictionary dic, string key)
        {
            // key is the item type to read; condition-excluded items are included as well.
            object referenceItems = this.InvokeMethod("GetEvaluatedItemsByNameIgnoringCondition", this._projectInstance, new object[] { key});
            if (referenceItems != null)
            {
                int num = (int)this.GetReflectionProperty("Count", referenceItems);
                int j = 0;
                while (j < num)
                {
                    object projectItem = this.InvokeMethod("get_Item", referenceItems, new object[] { j });
                    if (projectItem != null)
                    {
                        // This indexed path passes false as the last ProjectReference argument;
                        // AddProjectReferencesFromItems passes true for the same position.
                        IProjectReference projectReference = new ProjectReference(project, projectItem, this, false);
                        // File references are deduplicated by Name in dic, where the first one
                        // wins; every other reference type is appended to list without any
                        // duplicate check.
                        if (projectReference.ReferenceType == ReferenceType.File)
                        {
                            if (!dic.Contains(projectReference.Name))
                            {
                                dic.Add(projectReference.Name, projectReference);
                            }
                        }
                        else
                        {
                            list.Add(projectReference);
                        }
                    }
                    j++;
                }
            }
        }

        public void AddProjectReferencesFromItems(MsBuildProjectBase project, ProjectReferencesArray list, ProjectReferenceDictionary dic, string key)
        {
            // Uses GetItems rather than the condition-ignoring lookup, so only items whose
            // conditions hold in the loaded project are returned.
            IEnumerable EnumerableReferenceItems = this.InvokeMethod("GetItems", this._projectInstance, new object[] { key }) as IEnumerable;
            if (EnumerableReferenceItems != null)
            {
                foreach (object item in EnumerableReferenceItems)
                {
                    IProjectReference projectReference = new ProjectReference(project, item, this, true);
                    if (projectReference.ReferenceType == ReferenceType.File)
                    {
                        if (!dic.Contains(projectReference.Name))
                        {
                            dic.Add(projectReference.Name, projectReference);
                        }
                    }
                    else
                    {
                        list.Add(projectReference);
                    }
                }
            }
        }

        public void GetImports(CustomStringCollection stringCollection)
        {
            // Collects the Include text of each evaluated item whose item type is Import; items
            // without a readable Include are skipped.
            object referenceItems = this.InvokeMethod("GetEvaluatedItemsByNameIgnoringCondition", this._projectInstance, new object[] { "Import" });
            if (referenceItems != null)
            {
                int num = (int)this.GetReflectionProperty("Count", referenceItems);
                int j = 0;
                while (j < num)
                {
                    object projectItem = this.InvokeMethod("get_Item", referenceItems, new object[] { j });
                    if (projectItem != null)
                    {
                        string strInclude = this.GetReflectionProperty("Include", projectItem) as string;
                        if (strInclude != null)
                        {
                            stringCollection.Add(strInclude);
                        }
                    }
                    j++;
                }
            }
            else
            {
                stringCollection = new CustomStringCollection();
            }
        }

        public void GetUnevaluatedImports(CustomStringCollection stringCollection)
        {
            IEnumerable EnumerableReferenceItems = this.InvokeMethod("GetItems", this._projectInstance, new object[] { "Import" }) as IEnumerable;
            if (EnumerableReferenceItems != null)
            {
                foreach (object item in EnumerableReferenceItems)
                {
                    // UnevaluatedInclude keeps the include text as written in the file, before
                    // properties in it are expanded.
                    string strInclude = this.GetReflectionProperty("UnevaluatedInclude", item) as string;
                    if (strInclude != null)
                    {
                        stringCollection.Add(strInclude);
                    }
                }
            }
            else
            {
                stringCollection = new CustomStringCollection();
            }
        }

        #endregion // Project Items

        #region helper methods

        public object InvokeMethod(string strName, object owner)
        {
            // Passes a null argument array, which InvokeMember treats as a call with no
            // parameters.
            return this.InvokeMethod(strName, owner, null);
        }

        public object InvokeMethod(string strName, object owner, params object[] args)
        {
            if (owner != null)
            {
                Type type = owner.GetType();
                if (type != null)
                {
                    // Binds by name on the owner's runtime type. A missing method throws
                    // MissingMethodException, and an exception inside the method arrives wrapped
                    // in TargetInvocationException; neither is caught here.
                    return type.InvokeMember(strName, BindingFlags.InvokeMethod, null, owner, args);
                }
            }
            return null;
        }

        public object GetReflectionProperty(string strName, object owner)
        {
            return GetReflectionProperty(strName, owner, null);
        }

        /// <summary>
        /// get value of a property
        /// </summary>
        public object GetReflectionProperty(string strName, object owner, params object[] args)
        {
            if (owner != null)
            {
                Type type = owner.GetType();
                if (type != null)
                {
                    try
                    {
                        // Unlike InvokeMethod, this catches every failure, logs it and returns
                        // null, so a null result can mean an absent property, a failed getter or a
                        // property that really holds null.
                        return type.InvokeMember(strName, BindingFlags.GetProperty, null, owner, args);
                    }
                    catch (Exception ex)
                    {
                        IHandledExceptionService exService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                        exService.LogHandler("Cannot get property \"" + strName + "\" due to exception: " + ex.ToString());
                    }
                }
            }
            return null;
        }
        #endregion // helper methods

        #region Prerequisites

        static string GetFXVersion(Assembly asm)
        {
            // Returns the full path of the given assembly's file.
            return System.IO.Path.GetFullPath(asm.Location);
        }

        private static string GetEngineAssemblyVerion()
        {
            // The assembly that defines int locates the running runtime's directory; both loaders
            // fall back to Microsoft.Build DLLs found there, and Initialize also passes it to the
            // Engine constructor.
            return System.IO.Path.GetDirectoryName(GetFXVersion(typeof(int).Assembly));
        }

        /// <summary>
        /// Retrieve the microsoft build engine assembly. We try to find an assembly corresponding to the version of the framework
        /// we are running. If none is found Microsoft.Build.Engine is loaded from the framework directory.
        /// </summary>
        private Assembly GetMsBuildEngineAssembly()
        {
            Assembly assembly = null;
            Exception exception = null;
            if (assembly == null)
            {
                try
                {
                    // ToString(2) keeps major and minor, so runtime version 4.0.30319.42000 gives
                    // 4.0; only that value enables the 14.0, 12.0 and 4.0 attempts.
                    string clrVersion = Environment.Version.ToString(2);
                    UnhandledExceptionManager.LogHandler("GetMsBuildEngineAssembly, clrVersion: " + clrVersion);
                    if (clrVersion.Equals("4.0"))
                    {
                        try
                        {
                            // Strong-named loads are tried newest first; each failure is recorded
                            // and the next version is tried.
                            assembly = Assembly.Load("Microsoft.Build.Engine, Version=14.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a, processorArchitecture=MSIL");
                        }
                        catch (Exception ex2)
                        {
                            exception = ex2;
                        }
                        if (assembly == null)
                        {
                            try
                            {
                                assembly = Assembly.Load("Microsoft.Build.Engine, Version=12.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a, processorArchitecture=MSIL");
                            }
                            catch (Exception ex2)
                            {
                                exception = ex2;
                            }
                        }
                        if (assembly == null)
                        {
                            try
                            {
                                assembly = Assembly.Load("Microsoft.Build.Engine, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a, processorArchitecture=MSIL");
                            }
                            catch (Exception ex2)
                            {
                                exception = ex2;
                            }
                        }
                    }
                    if (assembly == null)
                    {
                        // Tried on any runtime when nothing is loaded yet; it has no try of its
                        // own, so its failure lands in the outer catch.
                        assembly = Assembly.Load("Microsoft.Build.Engine, Version=3.5.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a, processorArchitecture=MSIL");
                    }
                }
                catch (Exception ex)
                {
                    exception = ex;
                }
            }
            if (assembly == null)
            {
                try
                {
                    // Final fallback: read the identity of Microsoft.Build.Engine.dll in the
                    // runtime directory and load by that name; GetAssemblyName throws if the file
                    // is absent.
                    AssemblyName assemblyName = AssemblyName.GetAssemblyName(System.IO.Path.Combine(GetEngineAssemblyVerion(), "Microsoft.Build.Engine.dll"));
                    if (assemblyName != null)
                    {
                        assembly = Assembly.Load(assemblyName);
                    }
                }
                catch (Exception ex)
                {
                    exception = ex;
                }
                // Only the last recorded exception is logged, and only when every attempt failed;
                // failures followed by a later success are not reported.
                if (assembly == null && exception != null)
                {
                    UnhandledExceptionManager.LogExceptionHandler(exception);
                }
            }
            return assembly;
        }

        private Assembly GetMsBuildAssembly()
        {
            Assembly assembly = null;
            Exception exception = null;
            if (assembly == null)
            {
                try
                {
                    // ToString(1) keeps only the major version, so 4.0.30319 gives 4 and any 4.x
                    // runtime enters the probing; the log line still shows two components.
                    string clrVersion = Environment.Version.ToString(1);
                    UnhandledExceptionManager.LogHandler("GetMsBuildAssembly, clrVersion: " + Environment.Version.ToString(2));
                    if (clrVersion.Equals("4"))
                    {
                        try
                        {
                            assembly = Assembly.Load("Microsoft.Build, Version=15.1.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a, processorArchitecture=MSIL");
                            if (assembly != null)
                                UnhandledExceptionManager.LogHandler("MsBuildProjectHelper: loaded Microsoft.Build, Version=15.1.0.0");
                            // This assignment runs only when Load returns without throwing,
                            // because a throwing Load skips the rest of the try block.
                            TalreLio.Core.Constants.Version = "15.0";
                        }
                        catch (Exception ex)
                        {
                            exception = ex;
                        }
                        if (assembly == null)
                        {
                            try
                            {
                                assembly = Assembly.Load("Microsoft.Build, Version=14.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a, processorArchitecture=MSIL");
                                if (assembly != null)
                                    UnhandledExceptionManager.LogHandler("MsBuildProjectHelper: loaded Microsoft.Build, Version=14.0.0.0");
                                TalreLio.Core.Constants.Version = "14.0";
                            }
                            catch (Exception ex)
                            {
                                exception = ex;
                            }
                        }
                        if (assembly == null)
                        {
                            try
                            {
                                assembly = Assembly.Load("Microsoft.Build, Version=12.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a, processorArchitecture=MSIL");
                                if (assembly != null)
                                    UnhandledExceptionManager.LogHandler("MsBuildProjectHelper: loaded Microsoft.Build, Version=12.0.0.0");
                                TalreLio.Core.Constants.Version = "12.0";
                            }
                            catch (Exception ex)
                            {
                                exception = ex;
                            }
                        }
                        if (assembly == null)
                        {
                            try
                            {
                                assembly = Assembly.Load("Microsoft.Build, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a, processorArchitecture=MSIL");
                                if (assembly != null)
                                    UnhandledExceptionManager.LogHandler("MsBuildProjectHelper: loaded Microsoft.Build, Version=4.0.0.0");
                                TalreLio.Core.Constants.Version = "11.0";
                            }
                            catch (Exception ex)
                            {
                                exception = ex;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    exception = ex;
                }
            }
            if (assembly == null)
            {
                try
                {
                    // Same fallback as for the engine assembly but with Microsoft.Build.dll; on a
                    // runtime whose major version is not 4, this is the only attempt.
                    AssemblyName assemblyName = AssemblyName.GetAssemblyName(System.IO.Path.Combine(GetEngineAssemblyVerion(), "Microsoft.Build.dll"));
                    if (assemblyName != null)
                    {
                        assembly = Assembly.Load(assemblyName);
                    }
                }
                catch (Exception ex)
                {
                    exception = ex;
                }
                if (assembly == null && exception != null)
                {
                    UnhandledExceptionManager.LogExceptionHandler(exception);
                }
            }
            return assembly;
        }

        private static string GetMSBuildPath()
        {
            try
            {
                // Opened read-only under HKLM; a missing key yields null, and the method then
                // returns null.
                RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\WOW6432node\Microsoft\VisualStudio\SxS\VS7", false);
                if (key != null)
                {
                    string[] valueNames = key.GetValueNames();
                    if (valueNames != null)
                    {
                        foreach (string valueName in valueNames)
                        {
                            // Only a value named exactly 15.0 is returned. Its data is cast to
                            // string, so a non-string value throws and is logged by the catch
                            // below.
                            if (valueName.Equals("15.0"))
                            {
                                return (string)key.GetValue(valueName);

                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any registry failure is logged and then treated as not found.
                UnhandledExceptionManager.LogExceptionHandler("GetVS2017Path: ", ex);
            }
            return null;
        }

        #endregion // Prerequisites
    }
}
