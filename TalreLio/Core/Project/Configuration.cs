/*
 * Holds one build configuration's name, platform, output path and a table of define constants,
 * filled by one of four constructors. The sources are a configuration object read by reflection, a
 * project-file XML node, an MSBuild project helper, or an IDE configuration that falls back to the
 * project file through the hierarchy. Each source that supplies DefineConstants splits it on ';'
 * and records each entry as true. For Visual Basic, Debug and Trace come from DefineDebug and
 * DefineTrace. Only the IDE constructor also adds the My namespace constants.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using EnvDTE;
using Microsoft.VisualStudio.Shell.Interop;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using TalreLio.Core.Utils;
using Property = EnvDTE.Property;
using Thread = System.Threading.Thread;

namespace TalreLio.Core.Project
{
    /// <summary>
    /// The project build configuration.
    /// </summary>
    [Serializable]
    internal sealed class Configuration : IConfiguration
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Configuration"/> class.
        /// </summary>
        /// <param name="language">The project language.</param>
        /// <param name="handle">The compare handle.</param>
        /// <param name="configAsObject">The configuration as object.</param>
        /// <param name="isAlwaysConst">if set to <c>true</c> [is always const].</param>
        public Configuration(ProjectLanguage language, object handle, object configAsObject, bool isAlwaysConst)
        {
            // With no configuration object, the instance keeps its field defaults: empty name,
            // platform and output path, and an empty constant table.
            if (configAsObject != null)
            {
                //"ConfigName.ConfigName"
                object configName = ReflectionUtility.GetProperty("ConfigName", configAsObject);
                if (configName != null)
                {
                    // The as-casts give null rather than throwing when a property is missing or is
                    // not a string.
                    _name = ReflectionUtility.GetProperty("ConfigName", configName) as string;
                    _platformName = ReflectionUtility.GetProperty("Platform", configName) as string;
                }
                //"ConfigurationProperties.OutputPath"
                object configurationProperties = ReflectionUtility.GetProperty("ConfigurationProperties", configAsObject);
                if (configurationProperties != null)
                {
                    _outputPath = ReflectionUtility.GetProperty("OutputPath", configurationProperties) as string;
                }
                //"ConfigurationProperties.DefineDebug"
                //"ConfigurationProperties.DefineTrace"
                //in some cases, if the user never changes the DEBUG trace
                //switch in the project properties window, DefineConstants in the
                //csproj does not contain DEBUG, even if the DefineDebug option
                //is checked.
                if (!_defineConstants.ContainsKey("Debug") ||
                    !_defineConstants.ContainsKey("Trace"))
                {
                    // The reflected object has no public accessor for DefineDebug/DefineTrace, so
                    // a non-public instance method is looked up on its runtime type. One of its
                    // parameter types is resolved by name from that type's own assembly.
                    Type type = configAsObject.GetType();
                    Type datatype = type
                        .Assembly
                        .GetType("Microsoft.VisualStudio.Data.Tools.Package.Project.DatabaseProjectPropertyValueType");
                    MethodInfo methodInfoGetConfigProperty =
                        type.GetMethod("GetConfigurationProperty",
                            BindingFlags.NonPublic | BindingFlags.Instance, null,
                            new Type[] { typeof(string), typeof(bool), datatype }, null);
                    if (!_defineConstants.ContainsKey("Debug"))
                    {
                        // The arguments are the property name, false and 0, matching the string,
                        // bool and resolved-type parameters of the looked-up signature.
                        object defineDebug = methodInfoGetConfigProperty
                            .Invoke(configAsObject, new object[]
                            { "DefineDebug", false, 0});
                        if (defineDebug != null)
                        {
                            bool defineDebugValue;
                            // The value is round-tripped through its string form; bool.TryParse
                            // accepts "True" or "false" in any case, and any other text leaves the
                            // key absent.
                            if (bool.TryParse(defineDebug.ToString(),
                                out defineDebugValue))
                            {
                                // The parsed value is stored as is, so an unchecked option is kept
                                // as Debug = false rather than being dropped.
                                _defineConstants.Add("Debug", defineDebugValue);
                            }
                        }
                    }
                    if (!_defineConstants.ContainsKey("Trace"))
                    {
                        object defineTrace = methodInfoGetConfigProperty
                            .Invoke(configAsObject, new object[]
                            { "DefineTrace", false, 0});
                        if (defineTrace != null)
                        {
                            bool defineTraceValue;
                            if (bool.TryParse(defineTrace.ToString(),
                                out defineTraceValue))
                            {
                                _defineConstants.Add("Trace", defineTraceValue);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Configuration"/> class.
        /// </summary>
        /// <param name="language">The project language.</param>
        /// <param name="configNode">The config node.</param>
        public Configuration(ProjectLanguage language, XmlNode configNode)
        {
            // MSBuild project files put their elements in a default namespace. That namespace is
            // read from the root's xmlns and bound to the prefix "ns" so the XPath queries below
            // can match the elements.
            XmlDocument xmldoc = configNode.OwnerDocument;
            string xmlNamespace = xmldoc.DocumentElement.GetAttribute("xmlns");
            XmlNamespaceManager namespaceMgr =
                new XmlNamespaceManager(xmldoc.NameTable);
            namespaceMgr.AddNamespace("ns", xmlNamespace);
            // The configuration and platform are parsed from the group's Condition text. For
            // example, " '$(Configuration)|$(Platform)' == 'Debug|AnyCPU' " splits on "==" into
            // two parts. The right part splits on "|" into " 'Debug" and "AnyCPU' ", which lose
            // their quotes and spaces to give Debug and AnyCPU.
            XmlAttribute configAttr =
                configNode.Attributes["Condition"];
            if (configAttr != null)
            {
                string configName = configAttr.Value;
                if (configName != null)
                {
                    if (configName.Length > 0)
                    {
                        string[] s = configName.Split(new string[] { "==" },
                            StringSplitOptions.RemoveEmptyEntries);
                        // Any other shape, such as a missing "==" or a right side without exactly
                        // one "|", leaves name and platform empty.
                        if (s != null && s.Length == 2)
                        {
                            configName = s[1];
                            if (configName != null)
                            {
                                if (configName.Length > 0)
                                {
                                    s = configName.Split(new string[] { "|" },
                                        StringSplitOptions.RemoveEmptyEntries);
                                    if (s != null && s.Length == 2)
                                    {
                                        _name = s[0];
                                        _name = _name.Replace("'", "");
                                        _name = _name.Trim();
                                        _platformName = s[1];
                                        _platformName = _platformName.Replace("'", "");
                                        _platformName = _platformName.Trim();
                                    }
                                }
                            }
                        }
                    }
                }
            }
            XmlNode xmlnode;

            // The relative path "ns:OutputPath" matches only direct child elements of this
            // configuration node.
            xmlnode = configNode.SelectSingleNode("ns:OutputPath",
                namespaceMgr);
            if (xmlnode != null)
            {
                _outputPath = xmlnode.InnerText;
            }

            xmlnode = configNode.SelectSingleNode("ns:DefineConstants",
                namespaceMgr);
            if (xmlnode != null)
            {
                string defConstants = xmlnode.InnerText;
                if (defConstants.Length > 0)
                {
                    // Entries are split on ';' without trimming or removing empties, so
                    // "DEBUG;TRACE" adds two keys, while "DEBUG;;TRACE" adds an empty key and a
                    // duplicate entry is skipped.
                    string[] constants = defConstants.Split(new char[] { ';' });
                    for (int c = 0; c < constants.Length; c++)
                    {
                        if (!_defineConstants.ContainsKey(constants[c]))
                        {
                            _defineConstants.Add(constants[c], true);
                        }
                    }
                }
            }
            // Debug and Trace are only filled in when DefineConstants did not already list them.
            // Because the table ignores case, a "DEBUG" entry counts as present and keeps its true
            // value.
            if (language.Equals(ProjectLanguage.VisualBasic))
            {
                if (!_defineConstants.ContainsKey("Debug"))
                {
                    xmlnode = configNode.SelectSingleNode("ns:DefineDebug",
                        namespaceMgr);
                    if (xmlnode != null)
                    {
                        string definedbgvalue = xmlnode.InnerText;
                        if (definedbgvalue.Length > 0)
                        {
                            try
                            {
                                // bool.Parse throws FormatException for text other than
                                // true/false, which is caught so the key simply stays absent.
                                _defineConstants.Add("Debug", bool.Parse(definedbgvalue));
                            }
                            catch (FormatException)
                            {
                            }
                        }
                    }
                }
                if (!_defineConstants.ContainsKey("Trace"))
                {
                    xmlnode = configNode.SelectSingleNode("ns:DefineTrace",
                        namespaceMgr);
                    if (xmlnode != null)
                    {
                        string definetracevalue = xmlnode.InnerText;
                        if (definetracevalue.Length > 0)
                        {
                            try
                            {
                                _defineConstants.Add("Trace", bool.Parse(definetracevalue));
                            }
                            catch (FormatException)
                            {
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Configuration"/> class.
        /// </summary>
        /// <param name="language">The project language.</param>
        /// <param name="p">The MSBuild project helper.</param>
        /// <param name="fromProject">if set to <c>true</c> [from project].</param>
        public Configuration(ProjectLanguage language, ErrorReporting.MsBuildProjectHelper p, bool fromProject)
        {
            try
            {
                // In both forms of the condition, fromProject selects the cached value and
                // otherwise the final value is read.
                _name = (fromProject == false) ? p.GetFinalPropertyValue("Configuration") : p.GetCachedPropertyValue("Configuration");
            }
            catch
            {
                //ignore error
            }

            // Each property is read in its own try block, so a failure reading one leaves the
            // values already read and lets the rest still be tried.
            try
            {
                _outputPath = (fromProject) ? p.GetCachedPropertyValue("OutputPath") : p.GetFinalPropertyValue("OutputPath");
            }
            catch
            {
                //ignore error
            }

            try
            {
                string constants = (fromProject) ? p.GetCachedPropertyValue("DefineConstants") : p.GetFinalPropertyValue("DefineConstants");
                // A null result makes Length throw, which the catch turns into an empty constant
                // table.
                if (constants.Length > 0)
                {
                    string[] splitresult = constants.Split(new char[] { ';' });
                    for (int i = 0; i < splitresult.Length; i++)
                    {
                        if (!_defineConstants.ContainsKey(splitresult[i]))
                        {
                            _defineConstants.Add(splitresult[i], true);
                        }
                    }
                }
            }
            catch
            {
                //ignore error
            }

            if (language.Equals(ProjectLanguage.VisualBasic))
            {
                try
                {
                    string strDefineDebug = (fromProject) ? p.GetCachedPropertyValue("DefineDebug") : p.GetFinalPropertyValue("DefineDebug");
                    // Add is called without checking the key first. If DefineConstants already
                    // held DEBUG (case-insensitively), Add throws and the catch keeps the existing
                    // entry. An unparsable value also throws and leaves the key absent.
                    _defineConstants.Add("Debug", bool.Parse(strDefineDebug));
                }
                catch
                {
                    //ignore error
                }

                try
                {
                    string strDefineTrace = (fromProject) ? p.GetCachedPropertyValue("DefineTrace") : p.GetFinalPropertyValue("DefineTrace");
                    _defineConstants.Add("Trace", bool.Parse(strDefineTrace));
                }
                catch
                {
                    //ignore error
                }
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Configuration"/> class from an IDE
        /// configuration; a value the configuration's properties lack is read from the project
        /// file through the hierarchy.
        /// </summary>
        public Configuration(AbstractProjectAddIn owner, ProjectLanguage language, EnvDTE.Project project, IVsHierarchy hierarchy, EnvDTE.Configuration configuration)
        {
            // Name and platform must be set before any GetIdeProperty call, because the fallback
            // builds its "name|platform" key from them.
            _name = configuration.ConfigurationName;
            _platformName = configuration.PlatformName;
            // A null result becomes an empty string, so OutputPath returns "\" instead of failing
            // on null.
            _outputPath = GetIdeProperty(configuration, hierarchy, "OutputPath") ?? String.Empty;
            string constants = GetIdeProperty(configuration, hierarchy, "DefineConstants");
            if (!String.IsNullOrEmpty(constants))
            {
                foreach (string constant in constants.Split(new char[] { ';' }))
                {
                    if (!_defineConstants.ContainsKey(constant))
                    {
                        _defineConstants.Add(constant, true);
                    }
                }
            }
            if (language.Equals(ProjectLanguage.VisualBasic))
            {
                bool value;
                // bool.TryParse returns false for a null string, so a property found in neither
                // source leaves the key absent.
                if (!_defineConstants.ContainsKey("Debug") && bool.TryParse(GetIdeProperty(configuration, hierarchy, "DefineDebug"), out value))
                {
                    _defineConstants.Add("Debug", value);
                }
                if (!_defineConstants.ContainsKey("Trace") && bool.TryParse(GetIdeProperty(configuration, hierarchy, "DefineTrace"), out value))
                {
                    _defineConstants.Add("Trace", value);
                }
                // The My constants are added after DefineConstants, so IsMyProject's own
                // assignments can overwrite entries of the same name.
                IsMyProject(project, language);
            }
        }

        /// <summary>
        /// The IDE configuration's property is tried first. An exception from the lookup or a null
        /// value falls through to reading the project file through the hierarchy, using
        /// "name|platform" as the item key, e.g. "Debug|AnyCPU". The result is null when neither
        /// source gives a value.
        /// </summary>
        private string GetIdeProperty(EnvDTE.Configuration configuration, IVsHierarchy hierarchy, string propertyName)
        {
            try
            {
                object value = configuration.Properties.Item(propertyName).Value;
                if (value != null)
                {
                    return value.ToString();
                }
            }
            catch (Exception)
            {
            }
            return GetPropertyFromProjectInterface(hierarchy, _name + "|" + _platformName, propertyName, true);
        }

        /// <summary>
        /// Gets or sets the type of the output.
        /// </summary>
        /// <value>The type of the output.</value>
        public ProjectOutputType OutputType
        {
            // None of the constructors set this, so it holds the enum's default until a caller
            // assigns it.
            get;
            set;
        }

        /// <summary>
        /// Gets the define constants.
        /// </summary>
        /// <value>The define constants.</value>
        public Hashtable DefineConstants
        {
            // The live table is returned, not a copy, so changes made by callers affect this
            // configuration. Keys ignore case. Values are bools, except the My constants, which
            // can be strings.
            get { return this._defineConstants; }
        }

        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <value>The name.</value>
        public string Name
        {
            get { return _name; }
        }

        /// <summary>
        /// Gets the name of the platform.
        /// </summary>
        /// <value>The name of the platform.</value>
        public string PlatformName
        {
            get { return _platformName; }
        }

        /// <summary>
        /// Gets the output path, always ending with a backslash.
        /// </summary>
        /// <value>The output path.</value>
        public string OutputPath
        {
            // A trailing backslash is added when absent: "bin\Debug" becomes "bin\Debug\", and an
            // already terminated path is returned unchanged.
            get { return (!_outputPath.EndsWith("\\")) ? _outputPath + "\\" : _outputPath; }
        }

        /// <summary>
        /// Adds the My namespace constants defined by the project's MyType.
        /// </summary>
        /// <param name="project">The project.</param>
        /// <param name="projectLanguage">The project language.</param>
        private void IsMyProject(EnvDTE.Project project, ProjectLanguage projectLanguage)
        {
            try
            {
                // MyType is read from the project through the IDE object model. A missing or empty
                // value adds nothing.
                string myType = AbstractBaseProject.GetPropertyFromProjectDTE(project,
                    "MyType") as string;
                if (myType != null)
                {
                    if (myType.Length > 0)
                    {
                        // _MYTYPE keeps the raw MyType text. The five other keys are created as
                        // empty strings only if absent, so a MyType outside the list below leaves
                        // them empty.
                        if (!_defineConstants.ContainsKey("_MYTYPE"))
                        {
                            _defineConstants.Add("_MYTYPE", myType);
                        }
                        if (!_defineConstants.ContainsKey("_MYAPPLICATIONTYPE"))
                        {
                            _defineConstants.Add("_MYAPPLICATIONTYPE", "");
                        }
                        if (!_defineConstants.ContainsKey("_MYCOMPUTERTYPE"))
                        {
                            _defineConstants.Add("_MYCOMPUTERTYPE", "");
                        }
                        if (!_defineConstants.ContainsKey("_MYFORMS"))
                        {
                            _defineConstants.Add("_MYFORMS", "");
                        }
                        if (!_defineConstants.ContainsKey("_MYUSERTYPE"))
                        {
                            _defineConstants.Add("_MYUSERTYPE", "");
                        }
                        if (!_defineConstants.ContainsKey("_MYWEBSERVICES"))
                        {
                            _defineConstants.Add("_MYWEBSERVICES", "");
                        }
                        // MyType is matched ignoring case. The indexer overwrites any existing
                        // value, including one that came from DefineConstants. For example,
                        // "console" sets _MYAPPLICATIONTYPE to "Console", the computer and user
                        // types to "Windows" and _MYWEBSERVICES to true, and leaves _MYFORMS
                        // empty.
                        if (String.Compare(myType, "Console", StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            _defineConstants["_MYAPPLICATIONTYPE"] = "Console";
                            _defineConstants["_MYCOMPUTERTYPE"] = "Windows";
                            _defineConstants["_MYUSERTYPE"] = "Windows";
                            _defineConstants["_MYWEBSERVICES"] = true;
                        }
                        else if (String.Compare(myType, "Web", StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            _defineConstants["_MYCOMPUTERTYPE"] = "Web";
                            _defineConstants["_MYFORMS"] = false;
                            _defineConstants["_MYUSERTYPE"] = "Web";
                            _defineConstants["_MYWEBSERVICES"] = false;
                        }
                        else if (String.Compare(myType, "WebControl", StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            _defineConstants["_MYCOMPUTERTYPE"] = "Web";
                            _defineConstants["_MYFORMS"] = false;
                            _defineConstants["_MYUSERTYPE"] = "Web";
                            _defineConstants["_MYWEBSERVICES"] = true;
                        }
                        else if (String.Compare(myType, "Windows", StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            _defineConstants["_MYAPPLICATIONTYPE"] = "Windows";
                            _defineConstants["_MYCOMPUTERTYPE"] = "Windows";
                            _defineConstants["_MYUSERTYPE"] = "Windows";
                            _defineConstants["_MYWEBSERVICES"] = true;
                        }
                        else if (String.Compare(myType, "WindowsForms", StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            _defineConstants["_MYAPPLICATIONTYPE"] = "WindowsForms";
                            _defineConstants["_MYCOMPUTERTYPE"] = "Windows";
                            _defineConstants["_MYFORMS"] = true;
                            _defineConstants["_MYUSERTYPE"] = "Windows";
                            _defineConstants["_MYWEBSERVICES"] = true;
                        }
                        else if (String.Compare(myType, "WindowsFormsWithCustomTalreLio", StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            _defineConstants["_MYAPPLICATIONTYPE"] = "Console";
                            _defineConstants["_MYCOMPUTERTYPE"] = "Windows";
                            _defineConstants["_MYFORMS"] = true;
                            _defineConstants["_MYUSERTYPE"] = "Windows";
                            _defineConstants["_MYWEBSERVICES"] = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure while reading MyType or filling the table is logged through the
                // handled-exception service and not rethrown, so construction still completes with
                // whatever was added.
                IHandledExceptionService handledExceptionService =
                    (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                handledExceptionService.LogExceptionHandler(ex);
            }
        }

        /// <summary>
        /// Gets the value of a project-specific specified property.
        /// </summary>
        /// <param name="hier">The hierarchy.</param>
        /// <param name="projectItemID">The project item I.</param>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="isOptional">if set to <c>true</c> [is optional].</param>
        /// <returns>The value of the property, or <c>null</c> if not found.</returns>
        private static string GetPropertyFromProjectInterface(IVsHierarchy hier,
            string projectItemID, string propertyName, bool isOptional)
        {
            string retValue = null;
            // A value is only looked up when the hierarchy also implements the persistent property
            // store; otherwise null is returned.
            if (hier is ErrorReporting.IPersistentPropertyStore)
            {
                // The lookup reads from the project file storage. Its returned status is not
                // checked, so whatever the out parameter holds is returned.
                int propStorageHandle = ((ErrorReporting.IPersistentPropertyStore)hier)
                    .GetPropertyValue(propertyName, projectItemID,
                        (uint)_PersistStorageType.PST_PROJECT_FILE, out retValue);
            }
            return retValue;
        }

        /// <summary>
        /// These default to empty strings. The as-casts in the reflection constructor and the
        /// helper reads in the MSBuild constructor can still replace them with null.
        /// </summary>
        private string _platformName = String.Empty;
        private string _name = String.Empty;
        private string _outputPath = String.Empty;
        /// <summary>
        /// An ordinal case-insensitive comparer lets "DEBUG" from DefineConstants and "Debug" from
        /// DefineDebug share one key, which the ContainsKey checks throughout rely on.
        /// </summary>
        private Hashtable _defineConstants = new Hashtable(
            StringComparer.OrdinalIgnoreCase);
    }
}
