/*
 * Loads, edits and saves a rules profile, which is a name, description and author plus lists of
 * rule configurations keyed by name, read from a user XML file or from an XML resource inside the
 * default rules assembly. The constructors read only the header attributes, through LoadProfile.
 * The rule configurations are loaded lazily by RefreshIfBuiltIn, guarded by _isBuiltInProfile, on
 * the first call to PopulateReferencedRuleAssemblies, ConfigureRuleInstance or SaveRuleInstance.
 * Both loads go through GetProfileDocument. SaveProfile writes the header and every stored
 * configuration back out. Failures are passed to IHandledExceptionService instead of being thrown,
 * so callers see missing data rather than exceptions.
 */
using System;
using System.IO;
using System.Reflection;
using System.Collections;
using System.Globalization;

using System.Xml;

using TalreLio.References;
using TalreLio.Core.Services;
using static TalreLio.Core.Constants;
using TalreLio.Core.ExceptionHandling;

using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.CodeItRight.RulesEngine.Services;

using App.Services;

namespace TalreLio.CodeItRight.RulesEngine
{
    /// <summary>
    /// Represents a CodeItRight rule profile
    /// </summary>
    public sealed class RulesProfile
    {
        #region Constants

        /// <summary>
        /// Names of the two profile documents embedded in the default rules assembly;
        /// GetProfileDocument picks one from _builtInProfileType.
        /// </summary>
        private const string MicrosoftGuidelinesResource = "TalreLio.CodeItRight.Rules.Default.Microsoft Guidelines.profile.xml";
        private const string InstantReviewResource = "TalreLio.CodeItRight.Rules.Default.TalreLio Instant Review.profile.xml";

        /// <summary>
        /// The element name written by SaveProfile and the XPath read by LoadProfileData and
        /// RefreshIfBuiltIn must name the same root, or a saved profile cannot be read back.
        /// </summary>
        private const string ProfileElementName = "TalreLio.CodeItRight.RulesEngine.RulesProfile";
        private const string ProfileElementXPath = "/TalreLio.CodeItRight.RulesEngine.RulesProfile";
        private const string NameAttribute = "Name";
        private const string DescriptionAttribute = "Description";
        private const string AuthorAttribute = "Author";

        public const string BuiltInInstantReviewName = "[Built-in] TalreLio Instant Review Profile";
        /// <summary>
        /// Format patterns used by DisplayName; the profile name fills the {0} slot.
        /// </summary>
        public const string BuiltInDisplayNamePattern = "[Built-in] {0}";
        public const string UserDisplayNamePattern = "[User] {0}";

        #endregion // Constants

        #region Private Memebers

        private string _profileName;
        private string _profileDescription;
        private string _profileAuthor;
        private string _profileFileName;
        /// <summary>
        /// Set to true once RefreshIfBuiltIn has run and reset to false by LoadProfileData, so it
        /// records whether rule settings are loaded. It is separate from the IsBuiltInProfile
        /// property, which tests only _profileFileName.
        /// </summary>
        private bool _isBuiltInProfile = false;
        /// <summary>
        /// Chooses which embedded resource GetProfileDocument falls back to when no profile file
        /// can be read.
        /// </summary>
        private BuiltInProfileType _builtInProfileType;
        /// <summary>
        /// Maps a key (an XML element name on load, a rule type's full name on save) to the
        /// RuleConfigCollection holding every configuration stored under it, in insertion order.
        /// </summary>
        private Hashtable _ruleInstances = new Hashtable();

        #endregion // Private Memebers

        #region Constructors

        /// <summary>
        /// Uses the Default embedded profile; LoadProfile reads its header at once.
        /// </summary>
        public RulesProfile()
        {
            _builtInProfileType = BuiltInProfileType.Default;

            this.LoadProfile();
        }

        public RulesProfile(BuiltInProfileType profileType)
        {
            _builtInProfileType = profileType;

            this.LoadProfile();
        }

        /// <summary>
        /// With type None and a file name, the header comes only from that file; if the file is
        /// missing, GetProfileDocument finds no resource to fall back to and the header stays null.
        /// </summary>
        public RulesProfile(string profileFile)
        {
            _builtInProfileType = BuiltInProfileType.None;
            _profileFileName = profileFile;

            this.LoadProfile();
        }

        /// <summary>
        /// Initializes as new instance of the RuleProfile class
        /// </summary>
        /// <param name="name">the name for this profile</param>
        /// <param name="description">a short description for this profile</param>
        /// <param name="author">profile author</param>
        /// <param name="profileFileName">the location to load and save rules(must be a valid location)</param>
        public RulesProfile(string name, string description, string author, string profileFileName)
        {
            // This constructor does not call LoadProfile, so nothing is read from profileFileName
            // until rule settings are first needed.
            _profileName = name;
            _profileDescription = description;
            _profileAuthor = author;
            _profileFileName = profileFileName;
        }

        #endregion // Constructors

        #region Properties

        /// <summary>
        /// Gets or sets the name of this profile
        /// </summary>
        public string Name
        {
            get
            {
                return _profileName;
            }
            set
            {
                _profileName = value;
            }
        }

        /// <summary>
        /// Gets or sets a short description for this profile
        /// </summary>
        public string Description
        {
            get
            {
                return _profileDescription;
            }
            set
            {
                _profileDescription = value;
            }
        }

        /// <summary>
        /// Gets or sets the autor of this profile
        /// </summary>
        public string Author
        {
            get
            {
                return _profileAuthor;
            }
            set
            {
                _profileAuthor = value;
            }
        }

        /// <summary>
        /// Gets the file name of this profile
        /// </summary>
        public string FileName
        {
            get
            {
                return _profileFileName;
            }
        }

        /// <summary>
        /// Gets whether this profile is a built in profile
        /// </summary>
        public bool IsBuiltInProfile
        {
            get
            {
                // Depends only on whether a file name was given, so a profile built from a
                // BuiltInProfileType reports true and any file-based one reports false.
                return (_profileFileName == null);
            }
        }

        /// <summary>
        /// Gets a value inidcating whether this profile is read-only
        /// </summary>
        public bool IsReadOnly
        {
            get
            {
                // Returns true only when a file name is set, the file exists and it carries the
                // ReadOnly attribute; built-in profiles and missing files give false.
                if (_profileFileName != null)
                {
                    if (File.Exists(_profileFileName))
                    {
                        FileAttributes atts = File.GetAttributes(_profileFileName);

                        if ((atts & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                        {
                            return true;
                        }
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Gets the display name of the this profile
        /// </summary>
        public string DisplayName
        {
            get
            {
                // Both branches format with the culture made from an empty name, which is the
                // invariant culture. For example, a profile named "Strict" shows "[Built-in]
                // Strict" without a file and "[User] Strict" with one.
                if (_profileFileName == null)
                    return string.Format(CultureInfo.CreateSpecificCulture(string.Empty), RulesProfile.BuiltInDisplayNamePattern, _profileName);
                else
                    return string.Format(CultureInfo.CreateSpecificCulture(string.Empty), RulesProfile.UserDisplayNamePattern, _profileName);
            }
        }

        /// <summary>
        /// Gets the last time that this profile was updated
        /// </summary>
        public string LastUpdated
        {
            get
            {
                // A user profile whose file is gone falls through to string.Empty.
                if (_profileFileName != null)
                {
                    if (File.Exists(_profileFileName))
                    {
                        return GetLastUpdated(_profileFileName);
                    }
                }
                else
                {
                    // A built-in profile has no file of its own, so the timestamp of the executing
                    // assembly stands in for it.
                    string localCopy = Assembly.GetExecutingAssembly().Location;

                    return GetLastUpdated(localCopy);
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Gets the date this profile was published
        /// </summary>
        public string PublishedDate
        {
            get
            {
                // Published copies are looked for under an "Updates" folder inside the shared
                // folder; if either folder is missing the result is string.Empty.
                string sharedFolder = Folder.SharedFolder;

                if (FileUtilityService.DirectoryExists(sharedFolder))
                {
                    string updatesFolder = Path.Combine(sharedFolder, "Updates");

                    if (FileUtilityService.DirectoryExists(updatesFolder))
                    {
                        if (IsBuiltInProfile)
                        {
                            // Built-in profiles are dated by the default rules DLL in the
                            // SDK-specific subfolder of Updates.
                            string sdkPath = ProfileService.GetSdkAssemblyPath();
                            string builtInFolder = Path.Combine(updatesFolder, sdkPath);

                            if (FileUtilityService.DirectoryExists(builtInFolder))
                            {
                                string file = Path.Combine(builtInFolder, "TalreLio.CodeItRight.Rules.Default.dll");
                                DateTime date = File.GetLastWriteTime(file);

                                // The fixed MM/dd/yyyy pattern with the invariant culture gives
                                // the same text on every machine, e.g. "03/07/2021".
                                return date.ToString("MM/dd/yyyy", CultureInfo.CreateSpecificCulture(string.Empty));
                            }
                        }
                        else
                        {
                            // User profiles are matched by file name only: a profile at any path
                            // named "team.xml" is looked up as Updates\team.xml.
                            string profileUpdatesFolder = Path.Combine(updatesFolder, Path.GetFileName(_profileFileName));

                            if (File.Exists(profileUpdatesFolder))
                            {
                                DateTime date = File.GetLastWriteTime(profileUpdatesFolder);

                                return date.ToString("MM/dd/yyyy", CultureInfo.CreateSpecificCulture(string.Empty));
                            }
                        }
                    }
                }

                return string.Empty;
            }
        }

        #endregion // Properties

        #region Public Methods

        /// <summary>
        /// Uses the same folder rules as PublishedDate and returns true only when the file that
        /// PublishedDate would date exists.
        /// </summary>
        public bool IsPublished()
        {
            string sharedFolder = Folder.SharedFolder;

            if (FileUtilityService.DirectoryExists(sharedFolder))
            {
                string updatesFolder = Path.Combine(sharedFolder, "Updates");

                if (FileUtilityService.DirectoryExists(updatesFolder))
                {
                    if (IsBuiltInProfile)
                    {
                        string sdkPath = ProfileService.GetSdkAssemblyPath();
                        string builtInFolder = Path.Combine(updatesFolder, sdkPath);

                        if (FileUtilityService.DirectoryExists(builtInFolder))
                        {
                            return File.Exists(Path.Combine(builtInFolder,
                                "TalreLio.CodeItRight.Rules.Default.dll"));
                        }
                    }
                    else
                    {
                        return File.Exists(Path.Combine(updatesFolder,
                            Path.GetFileName(_profileFileName)));
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Adds to dic the file name of every assembly that declares a constructor in the rule
        /// store and has an existing file, using the name as both key and value. An existing key is
        /// skipped, so repeated calls or repeated assemblies add nothing twice.
        /// </summary>
        public void PopulateReferencedRuleAssemblies(Hashtable dic)
        {
            // Loads rule settings from the profile document on first use.
            if (!_isBuiltInProfile)
                this.RefreshIfBuiltIn();

            // The service is cast to the concrete RuleService because GetRuleStore is called on
            // it.
            RuleService ruleService = ServiceManager.Services.GetService(typeof(IRuleService)) as RuleService;

            RuleConstructorList ruleStore = ruleService.GetRuleStore();

            int count = ruleStore.GetCount();

            int j;
            ConstructorInfo ctor;
            Type ruleType;
            Assembly assembly;
            string path;
            string name;

            // The whole rule store is scanned once per stored key, so dic gets every store
            // assembly when at least one key exists, and stays unchanged when _ruleInstances is
            // empty.
            foreach (string key in _ruleInstances.Keys)
            {
                for (j = 0; j < count; j++)
                {
                    ctor = ruleStore.GetItem(j);
                    ruleType = ctor.DeclaringType;

                    if (ruleType != null)
                    {
                        assembly = ruleType.Assembly;

                        if (assembly != null)
                        {
                            path = assembly.Location;

                            if (path != null && path.Length > 0)
                            {
                                if (File.Exists(path))
                                {
                                    name = Path.GetFileName(path);

                                    if (!dic.ContainsKey(name))
                                    {
                                        dic.Add(name, name);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Applies the configuration at the given index for the rule's type and returns how many
        /// configurations that type has. For example, with 3 stored and index 1 the second is
        /// applied and 3 is returned; with index 5 nothing is applied and 3 is still returned. A
        /// null rule or an unknown type returns 0, so callers can loop on the index until it
        /// reaches the returned count.
        /// </summary>
        public int ConfigureRuleInstance(IRule rule, int index)
        {
            if (!_isBuiltInProfile)
            {
                RefreshIfBuiltIn();
            }

            if (rule != null)
            {
                Type type = rule.GetType();
                // The lookup uses the type's full name, so it finds settings loaded from XML only
                // when the element name equals that full name.
                RuleConfigCollection ruleRtsCollection = _ruleInstances[type.FullName] as RuleConfigCollection;

                if (ruleRtsCollection != null)
                {
                    if (index < ruleRtsCollection.GetCount())
                    {
                        RuleConfiguration rts = ruleRtsCollection.GetItem(index);

                        if (rts != null)
                        {
                            rts.ApplySettings(rule);
                        }
                    }

                    return ruleRtsCollection.GetCount();
                }
            }

            return 0;
        }

        /// <summary>
        /// Appends a snapshot of the rule's current settings under its type's full name. Nothing is
        /// replaced, so saving the same rule twice stores two configurations. Settings from the
        /// profile document are loaded first so they are kept alongside the new one.
        /// </summary>
        public void SaveRuleInstance(IRule ruleInstance)
        {
            if (!_isBuiltInProfile)
                RefreshIfBuiltIn();

            if (ruleInstance != null)
            {
                Type type = ruleInstance.GetType();

                RuleConfigCollection ruleRtsCollection = _ruleInstances[type.FullName] as RuleConfigCollection;

                if (ruleRtsCollection == null)
                {
                    ruleRtsCollection = new RuleConfigCollection();

                    _ruleInstances.Add(type.FullName, ruleRtsCollection);
                }

                RuleConfiguration newRts = new RuleConfiguration(ruleInstance);

                ruleRtsCollection.Add(newRts);
            }
        }

        /// <summary>
        /// SaveAs writes to the given path but does not change _profileFileName, so later Save
        /// calls still target the original file.
        /// </summary>
        public void SaveAs(string profileFile)
        {
            this.SaveProfile(profileFile);
        }

        public void Save()
        {
            this.SaveProfile(_profileFileName);
        }

        /// <summary>
        /// Clears only the rule configurations, not the header. Because _isBuiltInProfile stays
        /// true, the document is not re-read afterwards, and a following Save writes a profile with
        /// no rules.
        /// </summary>
        public void Clear()
        {
            _ruleInstances.Clear();
        }

        #endregion // Public Methods

        #region Private Methods

        /// <summary>
        /// Turns a file's last write time into "Today", "Yesterday" or a short date, comparing
        /// rounded hours since the write with the current hour of the day. At 14:00, a write 10
        /// hours ago gives 10 &lt;= 14, so "Today". A write 20 hours ago gives "Yesterday" since 20
        /// &lt;= 48. A write 60 hours ago gives the short date. A null or missing path gives
        /// string.Empty.
        /// </summary>
        static private string GetLastUpdated(string path)
        {
            if (path != null)
            {
                if (File.Exists(path))
                {
                    DateTime updated = File.GetLastWriteTime(path);

                    DateTime today = DateTime.Now;

                    TimeSpan since = today.Subtract(updated);

                    if (Math.Round(since.TotalHours) <= today.Hour)
                    {
                        return "Today";
                    }
                    else if (Math.Round(since.TotalHours) >= today.Hour)
                    {
                        if (Math.Round(since.TotalHours) <= 48)
                        {
                            return "Yesterday";
                        }
                    }

                    return updated.ToShortDateString();
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Loads the name, description and author of this profile
        /// </summary>
        private void LoadProfile()
        {
            try
            {
                // Errors are logged and swallowed here, so a constructor never throws for a bad
                // profile; the header fields simply stay null.
                XmlDocument doc = GetProfileDocument();

                if (doc != null)
                {
                    LoadProfileData(doc);
                }
            }
            catch (Exception ex)
            {
                IHandledExceptionService handledExService =
                    (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));

                handledExService.LogExceptionHandler(ex);
            }
        }

        private void LoadProfileData(XmlDocument doc)
        {
            if (doc != null)
            {
                XmlNode rootNode = doc.SelectSingleNode(ProfileElementXPath);

                if (rootNode != null)
                {
                    // The attribute indexer returns null when an attribute is absent, so a profile
                    // missing any of the three makes .Value throw, and LoadProfile logs it. Fields
                    // assigned before the failing one keep their new values.
                    _profileName = rootNode.Attributes[NameAttribute].Value;
                    _profileDescription = rootNode.Attributes[DescriptionAttribute].Value;
                    _profileAuthor = rootNode.Attributes[AuthorAttribute].Value;
                }

                // Marks rule settings as not yet loaded, so the next rule-related call reads them
                // through RefreshIfBuiltIn.
                _isBuiltInProfile = false;
            }
        }

        /// <summary>
        /// Adds one RuleConfiguration for each non-comment child of the root, grouping them under
        /// the child's element name, so repeated elements with the same name build a list.
        /// </summary>
        private void RefreshIfBuiltIn()
        {
            try
            {
                // The document is fetched again here rather than reused from LoadProfile, so it
                // reflects the file as it is at first use.
                XmlDocument doc = GetProfileDocument();

                if (doc != null)
                {
                    XmlNode profileNode = doc.SelectSingleNode(ProfileElementXPath);

                    if (profileNode != null)
                    {
                        #region Nodes RuleRuntimeSettings 

                        if (profileNode.ChildNodes != null)
                        {
                            XmlNodeList profileChildList = profileNode.ChildNodes;
                            int nodesCount = profileChildList.Count;

                            for (int i = 0; i < nodesCount; i++)
                            {
                                XmlNode ruleRuntimeSettingNode = profileChildList[i];

                                if (!(ruleRuntimeSettingNode is XmlComment))
                                {
                                    // Check the if their is already a entry for this key
                                    RuleConfigCollection ruleRtsCollection;

                                    if (_ruleInstances.ContainsKey(ruleRuntimeSettingNode.Name))
                                    {
                                        ruleRtsCollection = _ruleInstances[ruleRuntimeSettingNode.Name] as RuleConfigCollection;

                                    }
                                    else
                                    {
                                        ruleRtsCollection = new RuleConfigCollection();

                                        _ruleInstances.Add(ruleRuntimeSettingNode.Name, ruleRtsCollection);
                                    }

                                    RuleConfiguration newRts = new RuleConfiguration(ruleRuntimeSettingNode);

                                    ruleRtsCollection.Add(newRts);
                                }
                            }
                        }

                        #endregion // Nodes RuleRuntimeSettings 
                    }
                }
            }
            catch (Exception ex)
            {
                IHandledExceptionService handledExService =
                    (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));

                handledExService.LogExceptionHandler(ex);
            }

            // Set even when loading failed or found nothing, so the document is read at most once
            // per load. Running this twice would append every configuration a second time.
            _isBuiltInProfile = true;
        }

        /// <summary>
        /// Rebuilds the whole document from memory instead of editing the loaded one, so anything
        /// in the old file that is not held in _ruleInstances, such as comments, is lost on save.
        /// </summary>
        private void SaveProfile(string path)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                XmlNode rootNode = doc.CreateNode(XmlNodeType.Element, ProfileElementName, null);

                XmlNode root = doc.AppendChild(rootNode);

                XmlAttribute rootName = doc.CreateAttribute(NameAttribute);
                rootName.Value = _profileName;

                XmlAttribute originalSettings = rootNode.Attributes.Append(rootName);

                XmlAttribute rootDescription = doc.CreateAttribute(DescriptionAttribute);
                rootDescription.Value = _profileDescription;

                XmlAttribute originalRoot = rootNode.Attributes.Append(rootDescription);

                XmlAttribute rootAuthor = doc.CreateAttribute(AuthorAttribute);
                rootAuthor.Value = _profileAuthor;

                XmlAttribute originalAuth = rootNode.Attributes.Append(rootAuthor);

                // Hashtable enumeration order is not defined, so rule elements may come out in a
                // different order from the loaded file. The order within each collection is kept.
                foreach (DictionaryEntry entry in _ruleInstances)
                {
                    RuleConfigCollection ruleInstancesCollection = entry.Value as RuleConfigCollection;

                    if (ruleInstancesCollection != null)
                    {
                        int count = ruleInstancesCollection.GetCount();
                        int i;

                        for (i = 0; i < count; i++)
                        {
                            RuleConfiguration rts = ruleInstancesCollection.GetItem(i);

                            if (rts != null)
                            {
                                // Each configuration serializes itself; its element is appended
                                // under the root, where RefreshIfBuiltIn will find it on the next
                                // load.
                                XmlNode subRuleNode = rts.SaveToXml(doc);

                                XmlNode originalCngNode = rootNode.AppendChild(subRuleNode);
                            }
                        }
                    }
                }

                // An existing read-only file is skipped silently, and no exception or return value
                // reports it. Callers can check IsReadOnly beforehand.
                if (!(File.Exists(path) && (File.GetAttributes(path) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly))
                {
                    doc.Save(path);
                }
            }
            catch (Exception ex)
            {
                IHandledExceptionService handledExService =
                    (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));

                // Save failures go to HandledExceptionHandler, not LogExceptionHandler as the load
                // paths use.
                handledExService.HandledExceptionHandler(ex);
            }
        }

        private XmlDocument GetProfileDocument()
        {
            // A user profile whose file exists but fails to parse returns null here; one whose
            // file is missing falls through and, being no built-in profile, gets none.
            if (_profileFileName != null)
            {
                if (File.Exists(_profileFileName))
                {
                    try
                    {
                        XmlDocument doc = new XmlDocument();
                        // With no resolver, loading does not fetch external DTDs or entities
                        // referenced by the file.
                        doc.XmlResolver = null;

                        doc.Load(_profileFileName);

                        return doc;
                    }
                    catch (Exception ex)
                    {
                        IHandledExceptionService handledExService =
                            (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));

                        handledExService.LogExceptionHandler(ex);

                        return null;
                    }
                }
            }

            IRuleService ruleService = (IRuleService)ServiceManager.Services.GetService(typeof(IRuleService));
            string resourceAssembly = null;

            // The default rules assembly is looked for first beside the IDE and then in the rules
            // directory reported by IRuleService.
            string idePath = FileUtilityService.IdePath;
            if (idePath != null)
                resourceAssembly = Path.Combine(idePath, "TalreLio.CodeItRight.Rules.Default.dll");

            if (resourceAssembly == null || File.Exists(resourceAssembly) == false)
            {
                resourceAssembly = Path.Combine(ruleService.RulesDirectory, "TalreLio.CodeItRight.Rules.Default.dll");
            }

            if (File.Exists(resourceAssembly))
            {
                // RemoteLoader returns the named resource's text, or null, which leaves the method
                // returning null.
                RemoteLoader loader = new RemoteLoader();

                string profileStream = null;
                // A user profile (None) whose file is not written yet has no built-in document.
                if (_builtInProfileType == BuiltInProfileType.Default)
                {
                    // Only Default and InstantReview map to a resource; any other type leaves
                    // profileStream null.
                    profileStream = loader.GetManifestResourceStream(resourceAssembly, MicrosoftGuidelinesResource, UnhandledExceptionManager.LogFileName);
                }
                else if (_builtInProfileType == BuiltInProfileType.InstantReview)
                {
                    profileStream = loader.GetManifestResourceStream(resourceAssembly, InstantReviewResource, UnhandledExceptionManager.LogFileName);
                }

                if (profileStream != null)
                {
                    // An empty resource string is treated like a missing one, and null is
                    // returned.
                    if (profileStream.Length > 0)
                    {
                        try
                        {
                            XmlDocument doc = new XmlDocument();
                            doc.XmlResolver = null;

                            // The resource arrives as text, so it is parsed with LoadXml rather
                            // than Load; a parse error is reported and null is returned below.
                            doc.LoadXml(profileStream);

                            return doc;
                        }
                        catch (Exception ex)
                        {
                            IHandledExceptionService handledExService =
                                (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));

                            handledExService.HandledExceptionHandler(ex);
                        }
                    }
                }
            }

            return null;
        }

        #endregion // Private Methods
    }
}
