#region

using System;
using System.Globalization;
using System.IO;
using App.Services;
using TalreLio.CodeItRight.Sdk.Core.Collections;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;

#endregion

namespace TalreLio.CodeItRight.RulesEngine.Services
{
    /// <summary>
    /// This is the profile service default implementation.
    /// </summary>
    public sealed class ProfileService : AbstractService, IProfileService, IProfileBaseService
    {
        #region Constants

        private const string PROFILE_DIR_NAME = "Profiles";
        private const string BUILTIN_PROFILE_NAME = "[Built-in] {0}";
        private const string USER_PROFILE_NAME = "[User] {0}";
        private const string DEFAULT_PROFILE = "Default Profile";
        private const string PROFILE_FILE_EXTENSION = ".profile.xml";
        private const string INVALID_PROFILE_NAME = "{0}.profile.xml";

        #endregion

        #region Private Fields

        private int currentProfile;
        private RuleProfilesCollection profiles;

        #endregion

        #region EventHandlers
        /// <summary>
        /// Occurs when the profile has been changed.
        /// </summary>
        public event EventHandler ProfileIndexChanged;

        /// <summary>
        ///  Occurs when the InstantReview's profile has been changed.
        /// </summary>
        public event EventHandler IRProfileIndexChanged;

        /// <summary>
        /// Occurs when the profile has been saved.
        /// </summary>
        public event ProfileSavedInvoker ProfileSaved;

        #endregion

        #region Public Properties
        /// <summary>
        /// Gets all profile informations. If there is no last profile then the built-in profile
        /// will be inserted in to the collection. This method also will call Clear to clean up
        /// any loaded informations.
        /// </summary>
        public RuleProfilesCollection Profiles
        {
            get
            {
                // An empty collection counts as not loaded. InitializeService and ReloadService
                // leave an empty collection, so the first read after either of them rebuilds the
                // list from disk.
                if (profiles == null || profiles.Count == 0)
                {
                    // initalize profiles
                    InitializeProfiles();
                }

                // return profiles
                return profiles;
            }
        }

        /// <summary>
        /// Gets the currently selected profile.
        /// </summary>
        public RulesProfile CurrentProfile
        {
            get
            {
                if (Profiles != null && Profiles.Count > 0)
                {
                    return Profiles[CurrentProfileIndex];
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Gets and sets the currently selected profile index.
        /// </summary>
        public int CurrentProfileIndex
        {
            get
            {
                if (Profiles != null && Profiles.Count > 0)
                {
                    // A stored index can point past the end after the list shrinks. It is reset to
                    // 0, and the getter itself raises ProfileIndexChanged when that happens.
                    if (currentProfile >= Profiles.Count)
                    {
                        currentProfile = 0;
                        OnProfileIndexChanged();
                    }
                }

                return currentProfile;
            }
        }

        /// <summary>
        /// Gets and sets the currently selected profile for Instant Review Use
        /// </summary>
        public RulesProfile CurrentIRProfile
        {
            get
            {
                if (Profiles != null && Profiles.Count > 0)
                {
                    return Profiles[CurrentIRProfileIndex];
                }
                return null;
            }
        }

        /// <summary>
        /// The Instant Review profile index, -1 if the Instant Review doesn't exists
        /// </summary>
        public int CurrentIRProfileIndex
        {
            get
            {
                // This is resolved by display name from the settings on every read, so it follows
                // renames or removals only through the stored name.
                IPropertyService propertyService =
                    (IPropertyService)Core.Services.ServiceManager.Services.GetService(typeof(IPropertyService));

                // The built-in Instant Review profile name is used when no setting has been stored
                // yet.
                string instReviewProfile = propertyService.GetProperty("InstantReviewProfile",
                                                                        "[Built-in] TalreLio Instant Review Profile");
                //get index
                if (!string.IsNullOrEmpty(instReviewProfile))
                {
                    // A stored name that matches no loaded profile makes this return -1.
                    RulesProfile currentIRProfile = Profiles[instReviewProfile];
                    if (currentIRProfile != null)
                    {
                        // The position is found by reference identity in the array, so it is the
                        // index of this exact instance.
                        return Array.IndexOf(Profiles.GetArray(), currentIRProfile);
                    }
                }
                return -1;
            }
        }

        /// <summary>
        /// Gets the profiles directory. Call this only after you are sure the
        /// implementation directory was set.
        /// </summary>
        /// <value>The profiles directory.</value>
        public static string ProfilesDirectory
        {
            get
            {
                string strAppDir = Constants.ApplicationDirectory;

                // return back to caller
                string lotusxFolder = Path.Combine(strAppDir, PROFILE_DIR_NAME);
                // If creating the folder fails, the error goes to the handled-exception service
                // and the path is still returned. Callers may then get a folder that does not
                // exist.
                if (!Directory.Exists(lotusxFolder))
                {
                    try
                    {
                        Directory.CreateDirectory(lotusxFolder);
                    }
                    catch (Exception ex)
                    {
                        IHandledExceptionService handledExceptionService =
                            (IHandledExceptionService)
                            Core.Services.ServiceManager.Services.GetService(
                                typeof(IHandledExceptionService));

                        handledExceptionService.HandledExceptionHandler(ex);
                    }
                }
                return lotusxFolder;
            }
        }

        /// <summary>
        /// Gets a new instance of every rule known to the rule service.
        /// </summary>
        public RulesCollection DefaultRuleInstances
        {
            get
            {
                // get rule service
                RuleService service =
                    Core.Services.ServiceManager.Services.GetService(typeof(IRuleService))
                    as RuleService;

                // create instance
                RulesCollection defaultRules = new RulesCollection();

                // get rule store
                RuleConstructorList instances = service.GetRuleStore();

                // get rule count
                int ruleCount = instances.GetCount();

                // create every rule
                for (int count = 0; count < ruleCount; count++)
                {
                    IRule rule = instances.CreateRule(count);
                    defaultRules.Add(rule);
                }

                // return default rules
                return defaultRules;
            }
        }
        #endregion

        #region Private Methods to Create New Profiles
        /// <summary>
        /// Builds the list in a fixed order: the default built-in profile (only when it is added),
        /// then the Instant Review built-in profile, then the user profiles. Stored indexes
        /// therefore depend on whether the default profile was added.
        /// </summary>
        private void InitializeProfiles()
        {
            RuleProfilesCollection userProfiles = new RuleProfilesCollection();

            // load profiles
            if (Directory.Exists(ProfilesDirectory) == true)
            {
                LoadProfiles(ProfilesDirectory, userProfiles);
            }

            // create memory holder
            profiles = new RuleProfilesCollection();

            // The default profile is added in admin mode, or when there are no user profiles.
            // Otherwise the list begins with the Instant Review profile. Example: not admin with
            // two user files gives IR=0, users=1..2. Admin gives default=0, IR=1, users=2..3.
            bool addDefaultProfile = true;

            //If we are not in admin mode and there are profiles, use the already created profiles 
            //instead of default profile
            if (!Constants.Property.IsAdmin() && userProfiles != null)
            {
                if (userProfiles.Count > 0)
                {
                    addDefaultProfile = false;
                }
            }

            if (addDefaultProfile)
            {
                // add empty profile with new merged profile collection
                profiles.Add(new RulesProfile());
            }

            // add instant review profile
            profiles.Add(new RulesProfile(BuiltInProfileType.InstantReview));

            //Add user's profile settings
            profiles.AddRange(userProfiles);

            //Set the current Profile
            IPropertyService service = 
                (IPropertyService)Core.Services.ServiceManager.Services.GetService(typeof(IPropertyService));

            //First load the builtin profile and now change the current profile to current profile 
            //in the settings
            currentProfile = service.GetProperty("ActiveProfileIndex", 0);

            //Load user's profile
            string defaultProfile = service.GetProperty("ActiveProfile",
                string.Format(CultureInfo.CurrentCulture, BUILTIN_PROFILE_NAME, "Microsoft Guidelines"));

            //Set the current profile as the active profile
            SetCurrentProfile(defaultProfile);
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Gets the profile languages based on its rules' status.
        /// </summary>
        /// <param name="profile">The profile to look for languages in.</param>
        /// <returns></returns>
        public Languages GetProfileLanguages(RulesProfile profile)
        {
            // Languages is combined as flags. Only active rules contribute, and a null or unknown
            // profile gives 0.
            Languages languages = 0;

            if (profile != null)
            {
                //get the rules that are configured in the selected profile
                RulesCollection profileRules = GetProfileRuleInstances(profile.DisplayName);

                if (profileRules != null)
                {
                    //get the count of such rules
                    int ruleCount = profileRules.Count;

                    //iterate thru the rule collection
                    for (int count = 0; count < ruleCount; count++)
                    {
                        //get the rule info
                        IRule rule = profileRules[count];

                        //check the rule's status
                        if (rule.Status == ActiveStatus.Active)
                        {
                            //get the rule's languages
                            languages = languages | rule.Languages;
                        }
                    }
                }
            }

            return languages;
        }

        /// <summary>
        /// Gets the current profile's names.
        /// </summary>
        /// <returns>Profile names as string array.</returns>
        public string[] GetProfileNames()
        {
            if (Profiles != null)
            {
                return Profiles.GetDisplayNames();
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Creates the new profile.
        /// If an existing Profile exists with the same name, it will update the same.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="description">The description.</param>
        /// <param name="author">The author.</param>
        /// <param name="baseProfileIndex">Profile on whose rule instances this profile is based off,
        /// this profile shall inherit the same instances as of the Base Profile</param>
        /// <returns>Returns the Profile that was created</returns>
        public RulesProfile CreateNewOrUpdateProfile(string name, string description, string author, int baseProfileIndex)
        {
            // get the profile file name
            string fileName = Path.Combine(ProfilesDirectory, name + PROFILE_FILE_EXTENSION);

            //Get the rules from the Base Profile
            RulesCollection profileRules = null;
            // The base profile's rules are read before the new profile is added or cleared. This
            // matters when the base is the profile being overwritten, because clearing it first
            // would lose its rules.
            RulesProfile baseProfile = Profiles[baseProfileIndex];
            if (baseProfile != null)
            {
                profileRules = GetProfileRuleInstances(baseProfile.DisplayName);
            }
            // create an custom profile
            RulesProfile profile = new RulesProfile(name, description, author, fileName);

            //Check if a Profile already exists ?
            if (Profiles[profile.DisplayName] != null)
            {
                //Replace it with the new profile
                profile = Profiles[profile.DisplayName];
                //Clear the profile collection
                profile.Clear();
            }
            else // Add to the profiles list
            {
                // The profile is appended at the end, so existing indexes, including the stored
                // active index, stay unchanged.
                Profiles.Add(profile);
            }

            // check for any base profile rule instances
            if (profileRules != null && profileRules.Count > 0)
            {
                // With rules, SaveProfile writes the file and raises ProfileSaved. With none, only
                // the empty profile file is written and no event is raised.
                SaveProfile(profile, profileRules);
            }
            else // there are no base profile rules so just save the profile
            {
                profile.Save();
            }

            //And set this profile as the currently selected profile
            SetCurrentProfile(profile.DisplayName);

            //return the profile
            return profile;
        }

        /// <summary>
        /// Creates the new profile.
        /// If an existing profile exists with the same name, it would update the profile.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="description">The description.</param>
        /// <param name="author">The author.</param>
        /// <param name="baseProfileRules">Sets the profile with the rules passed in this parameter.</param>
        /// <returns>Returns the profile that was created or updated.</returns>
        public RulesProfile CreateNewOrUpdateProfile(string name, string description, string author,
                                                 RulesCollection baseProfileRules)
        {
            // get the profile file name
            string fileName = Path.Combine(ProfilesDirectory, name + PROFILE_FILE_EXTENSION);

            // create an custom profile
            RulesProfile profile = new RulesProfile(name, description, author, fileName);

            //Check if a profile already exists ?
            if (Profiles[profile.DisplayName] != null)
            {
                //Replace it with the new profile
                profile = Profiles[profile.DisplayName];
                //Clear the profile's collection
                profile.Clear();
            }
            else // add to the profiles list
            {
                Profiles.Add(profile);
            }
            // check if base profile rules are null
            if (baseProfileRules != null && baseProfileRules.Count > 0)
            {
                // Same split as the index-based overload: only a non-empty rule set raises
                // ProfileSaved.
                SaveProfile(profile, baseProfileRules);
            }
            else // there are no base profile rules so just save the profile
            {
                // save the profile
                profile.Save();
            }

            //And set this profile as the currently selected profile
            SetCurrentProfile(profile.DisplayName);

            //return the profile
            return profile;
        }

        /// <summary>
        /// Gets the profile rule instances.
        /// </summary>
        /// <param name="displayName">The profile's display name.</param>
        /// <returns></returns>
        public RulesCollection GetProfileRuleInstances(string displayName)
        {
            // profile rules
            RulesCollection profileRules = null;

            // get profile
            RulesProfile profile = Profiles[displayName];

            // check profile
            if (profile != null)
            {
                // create instance
                profileRules = new RulesCollection();

                // get rule service
                RuleService service =
                    Core.Services.ServiceManager.Services.GetService(typeof(IRuleService))
                    as RuleService;

                // get rule instances
                RuleConstructorList instances =
                    service.GetRuleStore();

                // get rule count
                int ruleCount = instances.GetCount();

                // iterate thru ruledescriptor collection
                for (int count = 0; count < ruleCount; count++)
                {
                    // The do/while runs at least once per rule type. Each pass asks the profile to
                    // configure instance number configCount and returns how many instances the
                    // profile holds for that rule. Example: a returned count of 3 runs passes 0, 1
                    // and 2 and adds three separately configured rule objects. A count of 0 adds
                    // nothing and ends the loop.
                    int configCount = 0;
                    int instanceCount = 0;
                    // get descriptor
                    do
                    {
                        // get rule instance
                        IRule rule = instances.CreateRule(count);

                        // A fresh rule object is created on each pass so that every configured
                        // instance keeps its own settings.
                        instanceCount = profile.ConfigureRuleInstance(rule, configCount++);

                        // check descriptor
                        if (instanceCount > 0)
                        {
                            // add to collection
                            profileRules.Add(rule);
                        }

                    } while (configCount < instanceCount);
                }
            }

            // return profile rules
            return profileRules;
        }

        /// <summary>
        /// Gets the profile rule instances.
        /// </summary>
        /// <param name="fileName">The profile file name.</param>
        /// <returns></returns>
        public RulesCollection GetProfileRuleInstancesFromFile(string fileName)
        {
            // profile rules
            RulesCollection profileRules = null;

            // get profile
            RulesProfile profile = new RulesProfile(fileName);

            // check profile
            if (profile != null)
            {
                // create instance
                profileRules = new RulesCollection();

                // get rule service
                RuleService service =
                    Core.Services.ServiceManager.Services.GetService(typeof(IRuleService))
                    as RuleService;

                // get rule instances
                RuleConstructorList instances =
                    service.GetRuleStore();

                // get rule count
                int ruleCount = instances.GetCount();

                // iterate thru ruledescriptor collection
                for (int count = 0; count < ruleCount; count++)
                {
                    // Same expansion as GetProfileRuleInstances, except the profile is read
                    // straight from the given file and is not added to Profiles.
                    int configCount = 0;
                    int instanceCount = 0;
                    // get descriptor
                    do
                    {
                        // get rule instance
                        IRule rule = instances.CreateRule(count);

                        instanceCount = profile.ConfigureRuleInstance(rule, configCount++);

                        // check descriptor
                        if (instanceCount > 0)
                        {
                            // add to collection
                            profileRules.Add(rule);
                        }

                    } while (configCount < instanceCount);
                }
            }

            // return profile rules
            return profileRules;
        }

        /// <summary>
        /// Saves the current profile.
        /// </summary>
        /// <param name="rules">A collection of rule instances to save into the current profile.</param>
        public void SaveCurrentProfile(RulesCollection rules)
        {
            // The raw field is used here, not the clamped CurrentProfileIndex, so a stale index is
            // not reset first.
            RulesProfile profile = Profiles[this.currentProfile];
            if (profile != null)
            {
                // clear old items
                profile.Clear();

                // With null rules the profile is cleared in memory only. Nothing is written and no
                // event is raised. The private SaveProfile behaves the same way.
                if (rules != null)
                {
                    int count = rules.Count;

                    // add all rule instances
                    for (int c = 0; c < count; ++c)
                    {
                        profile.SaveRuleInstance(rules[c]);
                    }
                   
                    // save file
                    profile.Save();
                  
                    // notify event handler
                    OnProfileSaved(profile);
                }
            }
        }

        /// <summary>
        /// Sets the current profile.
        /// </summary>
        /// <param name="profileDisplayName">Display name of the profile.</param>
        public void SetCurrentProfile(string profileDisplayName)
        {
            RulesProfile profile = Profiles[profileDisplayName];

            if (profile != null)
            {
                //Store the new Profile as the active Profile
                currentProfile = Array.IndexOf(Profiles.GetArray(), profile);

                //Sync up the reviewing the profile with this profile if needed 
                //& if we changed a profile in configuration but not in Instant Review
                if (!profile.IsBuiltInProfile &&
                    currentProfile != this.CurrentIRProfileIndex)
                {
                    IPropertyService propertyService =
                        (IPropertyService)Core.Services.ServiceManager.Services.GetService(typeof(IPropertyService));

                    bool syncProfile = propertyService.GetProperty("KeepIROnDemandProfilesSync", true);

                    if (syncProfile)
                    {
                        // SetCurrentIRProfile may call back into SetCurrentProfile. The recursion
                        // stops because by then currentProfile equals the IR index.
                        SetCurrentIRProfile(profileDisplayName);
                    }
                }

                OnProfileIndexChanged();
            }
            else
            {
                currentProfile = 0;
                UnhandledExceptionManager.LogHandler(string.Format(CultureInfo.CurrentCulture,
                                                            "Failed to set the '{0}' profile. CodeIt.Right will use built-in profile instead.",
                                                            profileDisplayName));
            }
        }

        /// <summary>
        /// Sets the InstantReview's current profile.
        /// </summary>
        /// <param name="profileDisplayName">Display name of the profile.</param>
        public void SetCurrentIRProfile(string profileDisplayName)
        {
            if (!string.IsNullOrEmpty(profileDisplayName))
            {
                RulesProfile prof = Profiles[currentProfile];

                //Store the Instant Review Profile
                IPropertyService propertyService =
                    (IPropertyService)Core.Services.ServiceManager.Services.GetService(typeof(IPropertyService));

                // The IR choice is persisted by display name at once, not at Close, so
                // CurrentIRProfileIndex reads it back immediately.
                propertyService.SetProperty("InstantReviewProfile", profileDisplayName);


                //Sync up the profile with the IR Profile if needed 
                //& if we changed a profile in IR but not in Regular reviewing
                bool syncProfile = propertyService.GetProperty("KeepIROnDemandProfilesSync", true);
                if (syncProfile)
                {
                    // This is the counterpart of the check in SetCurrentProfile. It re-selects the
                    // regular profile only when the two differ and the new IR profile is a user
                    // profile, which keeps the mutual calls from looping.
                    if (currentProfile != CurrentIRProfileIndex &&
                        !Profiles[CurrentIRProfileIndex].IsBuiltInProfile)
                    {
                        SetCurrentProfile(profileDisplayName);
                    }
                }

                OnIRProfileIndexChanged();
            }
            else
            {
                UnhandledExceptionManager.LogHandler(string.Format(CultureInfo.CurrentCulture,
                                                            "Failed to set the '{0}' IR profile. CodeIt.Right will use built-in profile instead.",
                                                            profileDisplayName));
            }
        }

        /// <summary>
        /// Sets the index of the current profile.
        /// </summary>
        /// <param name="profileIndex">Index of the profile.</param>
        public void SetCurrentProfile(int profileIndex)
        {
            // The index is stored without a range check. The CurrentProfileIndex getter later
            // resets an index that is too large to 0.
            RulesProfile profile = Profiles[currentProfile];

            //Store
            currentProfile = profileIndex;

            //Sync up the reviewing the profile with this profile if needed 
            //& if we changed a profile in configuration but not in Instant Review
            if (currentProfile != this.CurrentIRProfileIndex &&
                !Profiles[currentProfile].IsBuiltInProfile)
            {
                IPropertyService propertyService =
                    (IPropertyService)Core.Services.ServiceManager.Services.GetService(typeof(IPropertyService));

                bool syncProfile = propertyService.GetProperty("KeepIROnDemandProfilesSync", true);
                if (syncProfile)
                {
                    // This goes through the name-based overload, so the IR setting is stored by
                    // display name and not by index.
                    SetCurrentIRProfile(profileIndex);
                }
            }

            OnProfileIndexChanged();
        }

        /// <summary>
        /// Sets the currently selected profile for Instant Review Use
        /// </summary>
        /// <param name="profileIndex">Index of the profile.</param> 
        public void SetCurrentIRProfile(int profileIndex)
        {
            RulesProfile prof = Profiles[currentProfile];

            string[] profileNames = GetProfileNames();

            if (profileNames != null)
            {
                // An index at or beyond the number of names is ignored without notice, and no
                // event is raised.
                if (profileNames.Length > profileIndex)
                {
                    SetCurrentIRProfile(profileNames[profileIndex]);
                }
            }
        }

        /// <summary>
        /// checks that the profileName contains no invalid chars
        /// </summary>
        /// <param name="profileName">the name of the profile to test</param>
        /// <returns>true if the profilename contains no invalid chars</returns>
        public bool IsValidProfileName(string profileName)
        {
            // The file-name check comes first. A backslash is then rejected as well because the
            // name becomes part of a path under the profiles directory.
            bool isValid = FileUtilityService.IsValidFileName(profileName);
            if (isValid)
            {
                if (profileName != null && profileName.Length > 0)
                {
                    if (profileName.IndexOf('\\') >= 0)
                    {
                        isValid = false;
                    }
                }
            }
            return isValid;
        }

        /// <summary>
        /// Determines whether [is profile name unique] [the specified profile name].
        /// </summary>
        /// <param name="profileName">Name of the profile.</param>
        /// <returns>
        /// <c>true</c> if [is profile name unique] [the specified profile name]; otherwise, <c>false</c>.
        /// </returns>
        public bool IsProfileNameUnique(string profileName)
        {
            // Names are compared in their on-disk file-name form, ignoring case in the current
            // culture. Example: "Team" and "team" both map to "team.profile.xml" on comparison, so
            // the second counts as a duplicate.
            string invalidName = string.Format(CultureInfo.CurrentCulture, INVALID_PROFILE_NAME, profileName);

            if (Profiles != null)
            {
                int profileCount = Profiles.Count;

                for (int c = 0; c < profileCount; c++)
                {
                    RulesProfile profile = Profiles[c];

                    // Built-in profiles are skipped, so a user profile may share a name with a
                    // built-in one.
                    if (!profile.IsBuiltInProfile)
                    {
                        if (string.Compare(string.Format(CultureInfo.CurrentCulture, INVALID_PROFILE_NAME, profile.Name),
                            invalidName, true, CultureInfo.CurrentCulture) == 0)
                        {
                            return false;
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Published the profiles in their locations so that when users upgrade
        /// we can display them as upgrades.
        /// </summary>
        /// <param name="profiles">The profiles.</param>
        public void PublishProfiles(RulesProfile[] profiles)
        {
            // A missing or absent shared folder fails the whole publish before anything is copied.
            // The "Updates" subfolder is created on demand.
            string publishPath = Constants.Folder.SharedFolder;

            // check for publish folder
            if (publishPath == null)
            {
                throw new InvalidOperationException("publish directory was not set");
            }

            if (!Directory.Exists(publishPath))
            {
                throw new InvalidOperationException("publish directory \"" + publishPath + "\" does not exist");
            }
            string profilePath = Path.Combine(publishPath, "Updates");
            if (!Directory.Exists(profilePath))
            {
                DirectoryInfo info = Directory.CreateDirectory(profilePath);
            }

            // check profiles
            if (profiles != null)
            {
                // The target folder is logged once per publish call, and only when there are
                // profiles to copy.
                UnhandledExceptionManager.LogHandler("Publish profiles to: " + profilePath);

                int profileCount = profiles.Length;

                // publish profiles
                for (int c = 0; c < profileCount; c++)
                {
                    RulesProfile profile = profiles[c];

                    // User profiles are copied by their own file name into Updates, overwriting
                    // any earlier copy. Any copy failure stops the loop, so later profiles are not
                    // published.
                    if (!profile.IsBuiltInProfile)
                    {
                        try
                        {
                            // copy profile
                            File.Copy(profile.FileName,
                                Path.Combine(profilePath,
                                    Path.GetFileName(profile.FileName)), true);
                        }
                        catch (Exception ex)
                        {
                            throw new InvalidOperationException("cannot copy profile from \"" +
                                                                profile.FileName + "\" to \"" +
                                                                Path.Combine(profilePath,
                                                                    Path.GetFileName(profile.FileName)) + "\": " + ex);
                        }
                    }
                    else
                    {
                        //Create a profile folder
                        string ver = GetSdkAssemblyPath();
                        string profileVersionPath = Path.Combine(profilePath, ver);
                        if (!Directory.Exists(profileVersionPath))
                        {
                            DirectoryInfo info = Directory.CreateDirectory(profileVersionPath);
                        }

                        // copy default profile
                        RuleService service =
                            Core.Services.ServiceManager.Services.GetService(typeof(IRuleService))
                            as RuleService;

                        string defaultProfile = Path.Combine(service.RulesDirectory, "TalreLio.CodeItRight.Rules.Default.dll");

                        try
                        {
                            File.Copy(defaultProfile, Path.Combine(profileVersionPath, 
                                                        "TalreLio.CodeItRight.Rules.Default.dll"), true);
                        }
                        catch (Exception ex)
                        {
                            throw
                                new InvalidOperationException("cannot copy default profile from \"" + defaultProfile +
                                                              "\" to \"" + profileVersionPath + "\": " +
                                                              ex);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Looks for the SDK assembly in this order: IDE path, IDE private assemblies, the folder
        /// of the executing assembly, then the installed application path. The last candidate is
        /// used without checking that it exists.
        /// </summary>
        internal static string GetSdkAssemblyPath()
        {
            string sdkPath = null;

            string idePath = FileUtilityService.IdePath;

            if (idePath != null)
            {
                sdkPath = Path.Combine(idePath, "TalreLio.CodeItRight.Sdk.dll");
            }

            if (sdkPath == null || !File.Exists(sdkPath))
            {
                //try getting it from private assemblies path      
                string privateAssembliesPath = FileUtilityService.IdePrivateAssembliesPath;
                if (privateAssembliesPath != null)
                {
                    sdkPath = Path.Combine(privateAssembliesPath, "TalreLio.CodeItRight.Sdk.dll");
                }
            }

            if (sdkPath == null || !File.Exists(sdkPath))
            {
                //try getting it from the executing assembly's folder
                string privateAssembliesPath = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
                sdkPath = Path.Combine(privateAssembliesPath, "TalreLio.CodeItRight.Sdk.dll");

                // Reaching this step means neither IDE location had the SDK, as happens when
                // running outside the IDE, and this is logged.
                UnhandledExceptionManager.LogHandler("Loaded SDK for cmd version: " + sdkPath);
            }

            if (sdkPath == null || !File.Exists(sdkPath))
            {
                sdkPath = Path.Combine(FileUtilityService.InstalledAppPath, "TalreLio.CodeItRight.Sdk.dll");
            }

            // now get the version associated with it.

            TalreLio.References.RemoteLoader loader = new TalreLio.References.RemoteLoader();

            // Returns the version text read by RemoteLoader, which PublishProfiles uses as a
            // folder name.
            return loader.GetAssemblyVersion(sdkPath, UnhandledExceptionManager.LogFileName);
        }

        #endregion

        #region Public IService Implementation

        /// <summary>
        /// Closes service.
        /// </summary>
        public void Close()
        {
            IPropertyService service =
                (IPropertyService)Core.Services.ServiceManager.Services.GetService(typeof(IPropertyService));

            //Save the current profile to the settings
            service.SetProperty("ActiveProfileIndex", currentProfile.ToString(CultureInfo.CurrentCulture));
            // Both the index and the display name are stored. On the next start the name is the
            // one relied on; a name no longer found selects the built-in profile at index 0.
            service.SetProperty("ActiveProfile", CurrentProfile.DisplayName);
        }

        /// <summary>
        /// Clears up loaded informations.
        /// </summary>
        public void Clear()
        {
            // call close
            this.Close();

            if (profiles != null)
            {
                // clear informations
                profiles.Clear();
                // Setting the field to null forces a full reload from disk on the next access to
                // Profiles.
                profiles = null;
            }
        }

        /// <summary>
        /// Saves the profile.
        /// </summary>
        /// <param name="profileName">Name of the profile.</param>
        /// <param name="rules">The rules.</param>
        public void SaveProfile(string profileName, RulesCollection rules)
        {
            RulesProfile profile = Profiles[profileName];
            if (profile == null)
            {
                // The argument may also be a file path. A profile read that way is saved but not
                // added to Profiles.
                if (File.Exists(profileName))
                {
                    profile = new RulesProfile(profileName);
                }
            }

            SaveProfile(profile, rules);
        }

        /// <summary>
        /// Reload service.
        /// </summary>
        public void ReloadService()
        {
            // clear
            Clear();

            // create new collection instance
            profiles = new RuleProfilesCollection();
        }

        /// <summary>
        /// Initializes service.
        /// </summary>
        public override void InitializeService()
        {
            // create new collection instance
            profiles = new RuleProfilesCollection();
        }

        /// <summary>
        /// Unloads service.
        /// </summary>
        public override void UnloadService()
        {
            // clear
            Clear();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Loads the profiles.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="profiles">The profiles.</param>
        /// <returns></returns>
        private static int LoadProfiles(string path, RuleProfilesCollection profiles)
        {
            // get folder info
            DirectoryInfo folderInfo = new DirectoryInfo(path);

            // get profiles
            FileInfo[] profileFiles = folderInfo.GetFiles("*" + PROFILE_FILE_EXTENSION);

            //Sort by latest files first.
            FileUtilityService.SortFilesByCreationTimeInDirectory(profileFiles);

            // get count
            int profileCount = profileFiles.Length;

            // load profiles
            for (int count = 0; count < profileCount; count++)
            {
                // get file info
                FileInfo info = profileFiles[count];

                // get profile
                RulesProfile profile = new RulesProfile(info.FullName);
                // Files whose profile has no name are skipped. The return value still counts every
                // matching file, loaded or not.
                if (profile.Name != null)
                {
                    // insert profile
                    profiles.Add(profile);
                }
            }

            // return back to caller
            return profileCount;
        }

        /// <summary>
        /// Saves the profile.
        /// </summary>
        /// <param name="profile">The profile.</param>
        /// <param name="rules">The rules.</param>
        private void SaveProfile(RulesProfile profile, RulesCollection rules)
        {
            // A null profile, for example an unknown name that is also not an existing file, is
            // ignored.
            if (profile != null)
            {
                // clear old items
                profile.Clear();

                if (rules != null)
                {
                    int count = rules.Count;
                    // add all rule instances
                    for (int c = 0; c < count; ++c)
                    {
                        profile.SaveRuleInstance(rules[c]);
                    }

                    // save file
                    profile.Save();

                    // notify event handler
                    OnProfileSaved(profile);
                }
            }
        }

        /// <summary>
        /// Called when [profile saved].
        /// </summary>
        /// <param name="profile">The profile.</param>
        private void OnProfileSaved(RulesProfile profile)
        {
            if (this.ProfileSaved != null)
            {
                ProfileSaved(profile);
            }
        }

        /// <summary>
        /// Called when [profile index changed].
        /// </summary>
        private void OnProfileIndexChanged()
        {
            if (this.ProfileIndexChanged != null)
            {
                ProfileIndexChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Called when [IR profile index changed].
        /// </summary>
        private void OnIRProfileIndexChanged()
        {
            if (this.IRProfileIndexChanged != null)
            {
                IRProfileIndexChanged(this, EventArgs.Empty);
            }
        }

        #endregion
    }
}
