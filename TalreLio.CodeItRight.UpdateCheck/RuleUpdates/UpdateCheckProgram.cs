/*
 * Runs a command-line rule-update check. It allows only one running copy at a time, then reads a
 * flag and a web-service parameter string and registers the property, exception and rule services.
 * For "s" and "q" it asks CheckForUpdatesPage for updates and then shows the UpdateWizardWindow or
 * runs without it. For "u" it opens the wizard at a given update level. After updates are
 * accepted, profiles and the shared dictionary are copied from the shared folder, rule assemblies
 * go to a separate installer process through a serialized temp file, and the chosen profiles are
 * updated. The static vsVersion is set in Main and is read by the path helpers and the installer
 * arguments, so it must be parsed before they run.
 */
using TalreLio.CodeItRight.Sdk.Core.UpdateCheck;
using TalreLio.CodeItRight.UpdateCheck;
using TalreLio.CodeItRight.UpdateCheck.WS.Subscriptions;
using TalreLio.CodeItRight.RulesEngine;
using TalreLio.CodeItRight.RulesEngine.Services;
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Xml;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization;
using System.Globalization;
using Microsoft.Win32.SafeHandles;

using TalreLio.Core;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;

using TalreLio.CodeObjectModel.Reflection;

using TalreLio.References;

namespace RuleUpdates
{
    internal sealed partial class UpdateCheckProgram
    {
        const string NO_UPDATES_AVAILABLE = "There are no updates available.";
        const string UPDATE_CHECK_LOG = "CodeIt.Right.RuleUpdate.log";
        /// <summary>
        /// 10485760 is 10 × 1024 × 1024 bytes; LogMessage deletes the log once it grows past this
        /// size, so the next write starts a fresh file.
        /// </summary>
        const long LOG_SIZE_LIMIT = 10485760; // 10 MB
		/// <summary>
		/// Read only through AreUpdatesAvailable; as a static bool it starts out false.
		/// </summary>
		static bool updatesAvailable;

        /// <summary>
        /// Empty until Main parses the command line; the parameterless GetUpdatesPath and
        /// GetIdePath overloads and the installer arguments in CheckForAssemblies all read it.
        /// </summary>
        private static string vsVersion = String.Empty;

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            OSInfo.CheckOS();

            // Check if there is already a copy of the app that update is running.
            bool mutexCreated = false;
            Mutex mutex = null;
            try
            {
                // The mutex is created unowned and acts only as a marker: mutexCreated comes back
                // false when another process already holds a mutex of the same name, which is how
                // a second instance is detected.
                mutex = new Mutex(false, "2AA6327C-2B60-4ba5-B5F5-F974421BC2F6_" + Constants.ApplicationName, out mutexCreated);
                if (!mutexCreated)
                {
                    // Another instance of update rules is running; display message & get out of here.
                    System.Windows.Forms.DialogResult result = MessageBox.Show("Another instance of application that update rules is running.",
                        "Software Update", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    // Returning here still runs the outer finally, so this process's handle to the
                    // mutex is closed.
                    return;
                }

                // With fewer than two arguments nothing is parsed and no service is started; the
                // process just releases the mutex and ends.
                if (args != null && args.Length >= 2)
                {
                    // args[0] holds the flags, such as "/s", "/q" or "/u" followed by a level
                    // character, and args[1] is the web-service parameter string. The version
                    // comes from args[2] when there are more than two arguments, otherwise from
                    // args[1], with the first character dropped in both cases, so "/10.0" yields
                    // "10.0".
                    string strFlags = args[0];

                    // Read passed version
                    if (args.Length > 2)
                        vsVersion = args[2].Substring(1);
                    else
                        vsVersion = args[1].Substring(1);

                    int iFlags = strFlags.Length;

                    // The flag must start with '/' and have at least one character after it;
                    // otherwise no service is registered and nothing runs.
                    if ((strFlags[0] == '/') && (iFlags > 1))
                    {
                        // The version is stored and logged before any service starts, so code that
                        // runs during service initialization can already read it.
                        Constants.Version = vsVersion;
                        LogMessage("UpdateCheck started...v" + vsVersion);

                        // All three services are added before InitializeServices. The property
                        // lookups below and ShouldSyncUpdatesFromSharedFolder depend on
                        // IPropertyService being registered here.
                        ServiceManager.Services.AddService(new PropertyService());
                        ServiceManager.Services.AddService(new HandledExceptionService());
                        ServiceManager.Services.AddService(new RuleService());

                        ServiceManager.Services.InitializeServices();

                        char cFlag = strFlags[1];
                        switch (cFlag)
                        {
                            case 'q':
                            case 's':
                                {
                                    // Get the settings to see whether we should check for updates.
                                    IPropertyService propertyService = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
                                    // The setting is stored in negated form: the default of false
                                    // for TurnOffAutoUpdate means auto update is on.
                                    bool bAutoUpdate = !propertyService.GetProperty("TurnOffAutoUpdate", false);
                                    bool bCheckNewCirVersion = propertyService.GetProperty("CheckNewCirVersion", true);
                                    // For "s" the check stops when auto update and new-version
                                    // checking are both off. "q" ignores both settings.
                                    if (cFlag != 'q')
                                    {
                                        if (!(bAutoUpdate || bCheckNewCirVersion))
                                            break;
                                    }
                                    else if (GetIdePath() == null)
                                    {
                                        // A missing IDE is only logged; the update check still
                                        // goes on.
                                        LogMessage("TalreLio.CodeItRight.UpdateCheck cannot proceed because Visual Studio v" + vsVersion + " is not installed.");
                                    }

                                    string sUpdate = args[1];
                                    LogMessage("UpdateCheck ws parameters - supdate = " + TrimWsParameters(sUpdate));
                                    // Receives the same parameter string as TryCheckForUpdates and
                                    // runs before it.
                                    ProcessDatabaseUpdate(sUpdate);

                                    // Get the update info from WS
                                    ArrayList alRuleAssembles = null;
                                    ArrayList alPublishedProfiles = null;
                                    VersionInfo versionInfo = null;
                                    NewRuleUpdate newRuleUpdate = null;
                                    Update update = null;

                                    // Fills the five ref values. When it returns false, this case
                                    // does nothing more and falls through to unloading the
                                    // services.
                                    bool res = CheckForUpdatesPage.TryCheckForUpdates(sUpdate, ref alRuleAssembles, ref alPublishedProfiles,
                                        ref versionInfo, ref newRuleUpdate, ref update);
                                    if (res)
                                    {
                                        // In "s" mode the type is 'c' when versionInfo carries a
                                        // non-empty URL, otherwise 'r' if auto update is on; if
                                        // neither applies, break leaves the switch without
                                        // building the wizard. "q" always uses 'r'.
                                        char scriptsUpdateType;
                                        if (cFlag != 'q')
                                        {
                                            if ((versionInfo != null) &&
                                                (versionInfo.GetUrl() != null) &&
                                                (versionInfo.GetUrl().Length != 0))
                                            {
                                                scriptsUpdateType = 'c';
                                            }
                                            else if (bAutoUpdate)
                                            {
                                                scriptsUpdateType = 'r';
                                            }
                                            else
                                            {
                                                break;
                                            }
                                        }
                                        else
                                        {
                                            scriptsUpdateType = 'r';
                                        }
                                        // The wizard is built in both modes because the silent "q"
                                        // path also takes its profile updates from
                                        // GetProfileUpdates. The finally block disposes it
                                        // whichever way the dialog ends.
                                        UpdateWizardWindow updateWizard = new UpdateWizardWindow(sUpdate, scriptsUpdateType, alRuleAssembles, 
                                            alPublishedProfiles, versionInfo, newRuleUpdate, update);
                                        try
                                        {
                                            // Display the GUI form
                                            if (cFlag == 's')
                                            {
                                                DialogResult dialogResult = updateWizard.ShowDialog();
                                                if (dialogResult == DialogResult.OK)
                                                {
                                                   // Shared-folder profiles and the dictionary are
                                                   // copied for non-administrators, or when syncing
                                                   // from the shared folder is turned on.
                                                   if ((!Constants.Property.IsAdmin()) || ShouldSyncUpdatesFromSharedFolder())
                                                    {
                                                        CopyProfilesToCISF(alPublishedProfiles);
                                                        UpdateSharedFoldder();
                                                    }

                                                    // Profiles are updated only when CheckForAssemblies
                                                    // reports success, either because there was nothing
                                                    // to install or because the installer exited with a
                                                    // nonzero code.
                                                    if (CheckForAssemblies(updateWizard.Text,
                                                        updateWizard.PendingRules, false,
                                                        sUpdate, newRuleUpdate))
                                                    {
                                                        LaunchRuleUpdateInstall(updateWizard.GetProfileUpdates(),
                                                            updateWizard.RuleUpdates);
                                                    }
                                                }
                                                else if (dialogResult == DialogResult.Ignore)
                                                {
                                                    if ((!Constants.Property.IsAdmin()) || ShouldSyncUpdatesFromSharedFolder())
                                                    {
                                                        CopyProfilesToCISF(alPublishedProfiles);
                                                        UpdateSharedFoldder();
                                                    }

                                                    // Ignore passes true for the help-files-only flag.
                                                    // The installer result is discarded and no profile
                                                    // update follows.
                                                    bool b = CheckForAssemblies(updateWizard.Text,
                                                        updateWizard.PendingRules, true,
                                                        sUpdate, newRuleUpdate);
                                                }
                                                else
                                                {
                                                    // Any other dialog result, such as cancel, disposes
                                                    // each pending rule assembly without installing
                                                    // anything.
                                                    ReleaseRuleAssemblies(updateWizard.PendingRules);
                                                }
                                            }
                                            else
                                            {
                                                // The silent path runs only under the same condition
                                                // as the shared-folder copy. When newRuleUpdate is
                                                // null, the download gets an empty cache name and a
                                                // size of 0.
                                                if ((!Constants.Property.IsAdmin()) || ShouldSyncUpdatesFromSharedFolder())
                                                {
                                                    bool downloaded = DownloadUpdatesPage.DownloadRuleUpdates(
                                                        null,
                                                        newRuleUpdate != null ? newRuleUpdate.Cache : string.Empty,
                                                        newRuleUpdate != null ? newRuleUpdate.CacheSize : 0L,
                                                        alRuleAssembles,
                                                        null);

                                                    CopyProfilesToCISF(alPublishedProfiles);
                                                    UpdateSharedFoldder();

                                                    // This collection, rebuilt from the downloaded list,
                                                    // takes the place of the wizard's RuleUpdates when
                                                    // profiles are updated.
                                                    RuleUpdateCollection bindingList = DownloadUpdatesPage.SyncRuleUpdateCollection(alRuleAssembles, null, true);
                                                    // No caption is passed here because no dialog was
                                                    // shown.
                                                    if (CheckForAssemblies(null, alRuleAssembles, false, sUpdate, newRuleUpdate))
                                                    {
                                                        LaunchRuleUpdateInstall(updateWizard.GetProfileUpdates(), bindingList);
                                                    }                                                   
                                                }
                                            }
                                        }
                                        finally
                                        {
                                            if (updateWizard != null)
                                                updateWizard.Dispose();
                                        }
                                    }
                                }
                                break;

                            case 'u':
                                // "u" needs a third flag character as the update level; for
                                // example, "/u2" passes '2', while "/u" alone does nothing.
                                if (iFlags > 2)
                                {
                                    char nUpdateLevel = strFlags[2];

                                    string strSupdate = args[1];
                                    LogMessage("UpdateCheck ws parameters - update = " + TrimWsParameters(strSupdate));
                                    ProcessDatabaseUpdate(strSupdate);

                                    // Unlike the "s" path there is no prior web-service check. The
                                    // pending profiles, rules and NewRuleUpdate are all read back
                                    // from the wizard.
                                    UpdateWizardWindow updateWizard = new UpdateWizardWindow(strSupdate, false, nUpdateLevel);
                                    try
                                    {
                                        DialogResult dialogResult = updateWizard.ShowDialog();
                                        if (dialogResult == DialogResult.OK)
                                        {
                                            if ((!Constants.Property.IsAdmin()) || ShouldSyncUpdatesFromSharedFolder())
                                            {
                                                CopyProfilesToCISF(updateWizard.PendingProfiles);
                                                UpdateSharedFoldder();
                                            }

                                            if (CheckForAssemblies(updateWizard.Text,
                                                updateWizard.PendingRules, false,
                                                strSupdate, updateWizard.NewRuleUpdate))
                                            {
                                                LaunchRuleUpdateInstall(updateWizard.GetProfileUpdates(),
                                                    updateWizard.RuleUpdates);
                                            }
                                        }
                                        else if (dialogResult == DialogResult.Ignore)
                                        {
                                            if ((!Constants.Property.IsAdmin()) || ShouldSyncUpdatesFromSharedFolder())
                                            {
                                                CopyProfilesToCISF(updateWizard.PendingProfiles);
                                                UpdateSharedFoldder();
                                            }

                                            bool b = CheckForAssemblies(updateWizard.Text,
                                                updateWizard.PendingRules, true,
                                                strSupdate, updateWizard.NewRuleUpdate);
                                        }
                                        else
                                        {
                                            // User cancelled; release the pending rule assemblies
                                            ReleaseRuleAssemblies(updateWizard.PendingRules);
                                        }
                                    }
                                    finally
                                    {
                                        if (updateWizard != null)
                                            updateWizard.Dispose();
                                    } 
                                }
                                break;

                            default:
                                break;
                        }
                        // Reached only when the flag was valid; if an exception escapes the
                        // switch, this is skipped, but the mutex is still closed.
                        ServiceManager.Services.UnloadAllServices();
                    }
                }
            }
            finally
            {
                // Closing the handle lets a later instance create the mutex again.
                if (mutex != null)
                    mutex.Close();
            }
        }

        /// <summary>
        /// Get rules profile out of built-in TalreLio.CodeItRight.Rules.Default.dll
        /// </summary>
        /// <returns>Instance of XmlNode</returns>
        static  XmlNode GetBuiltInProfile()
        {
            try
            {
                // Resolved through vsVersion, so Main must have set the version for the right
                // updates folder to be searched.
                string cirPath = GetUpdatesPath();
                string rulesDll = Path.Combine(cirPath, "TalreLio.CodeItRight.Rules.Default.dll");
                if (File.Exists(rulesDll))
                {
                    RemoteLoader remoteLoader = new RemoteLoader();
                    // The profile XML is read as a manifest resource through RemoteLoader, without
                    // this method loading the rules assembly itself.
                    string strProfile = remoteLoader.GetManifestResourceStream(rulesDll, "TalreLio.CodeItRight.Rules.Default.Microsoft Guidelines.profile.xml", UnhandledExceptionManager.LogFileName);
                    if (strProfile != null)
                    {
                        if (strProfile.Length > 0)
                        {
                            XmlDocument doc = new XmlDocument();
                            doc.LoadXml(strProfile);
                            if (doc != null)
                            {
                                // Returns the RulesProfile root element. The method returns null
                                // when the DLL or resource is missing or empty, or when loading
                                // throws; an exception is logged first.
                                XmlNode node = doc.SelectSingleNode("/TalreLio.CodeItRight.RulesEngine.RulesProfile");
                                return node;
                            }                   
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogException(ex);
            }
            return null;
        }

        // Process the downloaded and unzipped files (if any)
        //   Return true if it's OK to proceed to launch Update/Install.
        static bool CheckForAssemblies(string caption, ArrayList arrayList, 
            bool bHelpFiles, string strSupdate, NewRuleUpdate newRuleUpdate)
        {
            // Having nothing to install counts as success, so callers go on to update profiles.
            if ((arrayList == null) || (arrayList.Count == 0))
                return true;
        
            // Everything the installer needs goes into one object, which is serialized to a file
            // instead of being passed on the command line.
            InstallAssembliesData installAssembliesData = new InstallAssembliesData();
            installAssembliesData.Caption = caption;
            installAssembliesData.Assemblies = arrayList;
            installAssembliesData.IsHelpFilesOnly = bHelpFiles;
            installAssembliesData.WSParameters = strSupdate;
            installAssembliesData.NewRuleUpdate = newRuleUpdate;

            // GetTempFileName creates an empty file and returns its path. The serializer writes
            // into that file, and the finally block deletes it after the installer has exited.
            string binaryFileName = Path.GetTempFileName();
            try
            {
                if (SerializeDataToBinaryFile(binaryFileName, installAssembliesData))
                {
                    ProcessStartInfo processStartInfo = new ProcessStartInfo();
                    processStartInfo.UseShellExecute = true;
                    // The installer is started by its bare file name, so it is looked for relative
                    // to the installed application folder.
                    processStartInfo.WorkingDirectory = FileUtilityService.InstalledAppPath;
                    processStartInfo.FileName = "TalreLio.CodeItRight.UpdateInstall.exe";
                    // With a vsVersion of "10.0" the arguments become: /u /10.0 "<temp file
                    // path>". The quotes keep a path that contains spaces as a single argument.
                    processStartInfo.Arguments = "/u /" +
                        vsVersion +
                        " \"" + binaryFileName + "\"";
                    processStartInfo.WindowStyle = ProcessWindowStyle.Normal;

                    Process process = new Process();
                    process.StartInfo = processStartInfo;
                    bool b = process.Start();
                    // Blocks until the installer exits, so the temp file cannot be deleted while
                    // the installer is still reading it.
                    process.WaitForExit();
                    // Any nonzero exit code becomes true, and 0 becomes false.
                    bool exitCode = Convert.ToBoolean(process.ExitCode);
                    return exitCode;
                }
            }
            finally
            {
                try
                {
                    // Always delete the data file passed to the installer
                    File.Delete(binaryFileName);
                }
                catch (Exception)
                {
                }
            }

            // Reached only when serialization failed; callers then skip the profile update.
            return false;
        }

        /// <summary>
        /// Updates the selected profiles with the updated rules
        /// </summary>
        private static void LaunchRuleUpdateInstall(ProfileUpdateCollection profiles, RuleUpdateCollection rulesToUpdate)
        {            
            // Profiles are changed only for an administrator with shared-folder sync turned off,
            // which is the opposite of the condition under which Main copies from the shared
            // folder.
            if ((!Constants.Property.IsAdmin()) || ShouldSyncUpdatesFromSharedFolder())
                return;

            if (profiles != null && rulesToUpdate != null)
            {
                // Find built-in profile always, because it can contain updates of built-in rules
                XmlNode defaultProfileNode = GetBuiltInProfile();
                // defaultProfileNode may be null when the default rules DLL is missing; it is
                // passed to each selected profile as it is.
                int profilesCount = profiles.Count;
                for (int i = 0; i < profilesCount; i++)
                {
                    ProfileUpdate profile = profiles[i];
                    // Only profiles whose Update flag is set are changed.
                    if (profile.Update)
                    {
                        profile.UpdateProfile(defaultProfileNode, rulesToUpdate);
                    }
                }
            }           
        }

        /// <summary>
        /// Disposes all rule assemblies in the passed array list
        /// </summary>
        private static void ReleaseRuleAssemblies(ArrayList alAssembles)
        {
            if (alAssembles != null)
            {
                int length = alAssembles.Count;
                for (int i = 0; i < length; i++)
                {
                    // Every element must be a RuleAssemblyInformation, or the cast throws.
                    RuleAssemblyInformation assemblyInformation = (RuleAssemblyInformation)alAssembles[i];
                    assemblyInformation.Dispose();
                }
            }
        }

        /// <summary>
        /// Uses vsVersion, so it gives an empty-version lookup if called before Main parses the
        /// arguments.
        /// </summary>
        internal static string GetUpdatesPath()
        {
            return GetUpdatesPath(vsVersion);
        }

        internal static string GetUpdatesPath(string vsIdeVersion)
        {
            return FileUtilityService.GetCodeItRightUpdatesPath(vsIdeVersion);
        }

        /// <summary>
        /// Like GetUpdatesPath, it depends on vsVersion having been set by Main.
        /// </summary>
        internal static string GetIdePath()
        {
            return GetIdePath(vsVersion);
        }

        internal static string GetIdePath(string vsIdeVersion)
        {
            return FileUtilityService.GetIdePathByVersion(vsIdeVersion);
        }

        internal static string GetIdePrivateAssembliesPath()
        {
            // A trailing separator is added so callers can append file names directly; for
            // example, an IDE path ending in "IDE" gives "IDE" + separator + "PrivateAssemblies" +
            // separator.
            string idePrivateAssembliesPath = Path.Combine(GetIdePath(), "PrivateAssemblies");
            if (idePrivateAssembliesPath != null && idePrivateAssembliesPath.Length > 0)
            {
                if (!idePrivateAssembliesPath.EndsWith(Path.DirectorySeparatorChar.ToString()))
                    idePrivateAssembliesPath = idePrivateAssembliesPath + Path.DirectorySeparatorChar;
            }
            LogMessage("idePrivateAssembliesPath : " + idePrivateAssembliesPath);
            return idePrivateAssembliesPath;
        }

        /// <summary>
        /// Returns -1 when newVersion is higher, 1 when existingVersion is higher, and 0 when they
        /// are equal. Parts are compared in order: major, minor, build, then revision. For example,
        /// existing "1.2.3" against new "1.2.10" compares builds 3 &lt; 10 and returns -1.
        /// </summary>
        internal static int CompareVersions(string existingVersion, string newVersion)
        {
            LogMessage("CompareVersions new: " + newVersion + ", existing: " + existingVersion);

            // Both strings need at least three numeric parts; fewer parts make the array indexing
            // throw, and non-numeric parts make int.Parse throw.
            string[] newVersionArray = newVersion.Split('.');
            string[] existingVersionArray = existingVersion.Split('.');
            if ((existingVersionArray != null) && (newVersionArray != null))
            {
                // Major values
                int existingMajor = int.Parse(existingVersionArray[0]);
                int newMajor = int.Parse(newVersionArray[0]);
                if (existingMajor < newMajor)
                    return -1;
                else if (existingMajor > newMajor)
                    return 1;

                // Minor values
                int existingMinor = int.Parse(existingVersionArray[1]);
                int newMinor = int.Parse(newVersionArray[1]);
                if (existingMinor < newMinor)
                    return -1;
                else if (existingMinor > newMinor)
                    return 1;

                // Build values
                int existingBuild = int.Parse(existingVersionArray[2]);
                int newBuild = int.Parse(newVersionArray[2]);
                if (existingBuild < newBuild)
                    return -1;
                else if (existingBuild > newBuild)
                    return 1;

                // Revision values (optional)
                if (existingVersionArray.Length > 3 && newVersionArray.Length > 3)
                {
                    int existingRevision = int.Parse(existingVersionArray[3]);
                    int newRevision = int.Parse(newVersionArray[3]);
                    if (existingRevision < newRevision)
                        return -1;
                    else if (existingRevision > newRevision)
                        return 1;
                }
            }
            return 0;
        }

        /// <summary>
        /// Returns 1 when the new file is missing or has no readable version. Returns 0 only when
        /// both versions are equal, bCompareByFiles is set and the file hashes match. Every other
        /// case returns -1, including a missing existing file and versions that differ in either
        /// direction.
        /// </summary>
        internal static int CompareAssemblyVersions(string existingFullFileName, string newFullFileName, bool bCompareByFiles)
        {
            RemoteLoader remoteLoader = new RemoteLoader();
            if (newFullFileName != null && File.Exists(newFullFileName))
            {
                string newVersion = remoteLoader.GetAssemblyVersion(newFullFileName, UnhandledExceptionManager.LogFileName);
                if (newVersion != null && newVersion.Length > 0)
                {
                    if (existingFullFileName != null && File.Exists(existingFullFileName))
                    {
                        string existingVersion = remoteLoader.GetAssemblyVersion(existingFullFileName, UnhandledExceptionManager.LogFileName);
                        if (existingVersion != null && existingVersion.Length > 0)
                        {
                            int iRet = CompareVersions(existingVersion, newVersion);
                            // The same version; if the caller wants to compare by files, compare the hashes
                            if (iRet == 0)
                            {
                                if (bCompareByFiles)
                                {
                                    // Equal versions do not prove the files are the same, so with
                                    // bCompareByFiles the file contents decide.
                                    return CompareAssembliesByHash(existingFullFileName, newFullFileName);
                                }
                            }
                        }
                    }
                    return -1;
                }
            }
            return 1;
        }

        internal static bool AreUpdatesAvailable()
        {
            return updatesAvailable;
        }

        // Strip off the trailing signature fields before the parameters are logged.
        internal static string TrimWsParameters(string strSupdate)
        {
            // The string is trimmed only when it splits on '|' into exactly five fields; for
            // example, "a|b|c|d|e" gives "a|b|c". Any other shape, including null or empty, is
            // returned unchanged.
            if ((strSupdate != null) && (strSupdate.Length > 0))
            {
                string[] arrUpdate = strSupdate.Split('|');
                if ((arrUpdate != null) && (arrUpdate.Length == 5))
                {
                    return string.Join("|", arrUpdate, 0, 3);
                }
            }

            return strSupdate;
        }

		private static int CompareAssembliesByHash(string existingFullFileName, string newFullFileName)
		{
			// Each file is hashed in full with MD5. BitConverter turns each digest into
			// hyphen-separated hex pairs, and both strings are cut in the same way before they are
			// compared.
			MD5 md5 = MD5.Create ();

			string existingHash = null;
			string newHash = null;

			using ( FileStream fis = File.OpenRead( existingFullFileName ) )
			{
				byte[] result = md5.ComputeHash( fis );
				string hashtxt = BitConverter.ToString( result );
				existingHash = hashtxt.Substring( 0, hashtxt.Length - 2 );
			}

			using ( FileStream fis = File.OpenRead( newFullFileName ) )
			{
				byte[] result = md5.ComputeHash( fis );
				string hashtxt = BitConverter.ToString( result );
				newHash = hashtxt.Substring( 0, hashtxt.Length - 2 );
			}

            LogMessage("CompareAssembies by hash: fileName: " + Path.GetFileName(existingFullFileName) + ", " + existingHash + " vs " + newHash);

            // Compared ignoring case. Equal hashes return 0; any difference returns -1, never 1.
            if (String.Compare(existingHash, newHash, true, CultureInfo.CurrentCulture) == 0)
				return 0;

			return -1;
		}

        /// <summary>
        /// Copy the published profiles that are not built-in to the local profiles directory
        /// when the shared folder holds an updates folder.
        /// </summary>
        private static void CopyProfilesToCISF(ArrayList profiles)
        {
            if (profiles != null)
            {
                // Copying happens only when a shared folder is configured, exists and contains an
                // "Updates" subfolder; otherwise the method does nothing.
                string sharedFolder = Constants.Folder.SharedFolder;
				if ( sharedFolder != null && sharedFolder.Length > 0 )
                {
                    if (FileUtilityService.DirectoryExists(sharedFolder))
                    {
                        string updatesFolder = Path.Combine(sharedFolder, "Updates");
                        if (FileUtilityService.DirectoryExists(updatesFolder))
                        {
                            DirectoryInfo cifDirectory = new DirectoryInfo(updatesFolder);
                            FileInfo[] profileFiles = cifDirectory.GetFiles("*.profile.xml");

                            // Each list item is cast to RulesProfile outside the try, so a wrong
                            // item type stops the loop. A failed copy is swallowed, and the
                            // remaining profiles are still tried.
                            int profilesCount = profiles.Count;
                            for (int i = 0; i < profilesCount; i++)
                            {
                                RulesProfile profile = (RulesProfile)profiles[i];
                                try
                                {
                                    // Built-in profiles are skipped. Published ones keep their
                                    // file name in ProfileService.ProfilesDirectory.
                                    if (!profile.IsBuiltInProfile)
                                    {
                                        string sourceFileName = profile.FileName;
                                        LogMessage(String.Format(CultureInfo.CurrentCulture, "CopyPublishedProfiles->copy profile \"{0}\" to \"{1}\"",
                                            sourceFileName,
                                            Path.Combine(ProfileService.ProfilesDirectory, Path.GetFileName(sourceFileName))));
                                        // Overwrite is on, so a profile already in the local
                                        // directory is replaced.
                                        File.Copy(sourceFileName, Path.Combine(ProfileService.ProfilesDirectory, Path.GetFileName(sourceFileName)), true);
                                    }
                                }
                                catch (Exception)
                                {
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Copies Shared.dic from the shared folder over the local shared dictionary. This happens
        /// only when the file exists and CheckForUpdatesPage reports that it changed.
        /// </summary>
        static void UpdateSharedFoldder()
        {
            string sharedFolder = Constants.Folder.SharedFolder;
            if ((sharedFolder != null) && (sharedFolder.Length > 0))
            {
                if (FileUtilityService.DirectoryExists(sharedFolder))
                {
                    string sharedDicFileFullName = Path.Combine(sharedFolder, "Shared.dic");
                    if (File.Exists(sharedDicFileFullName))
                    {
                        if (CheckForUpdatesPage.HasSharedDictionaryChanged())
                        {
                            try
                            {                                
                                // Overwrites the local copy. A copy failure is logged and does not
                                // stop the update flow.
                                File.Copy(sharedDicFileFullName, TalreLio.CodeItRight.Sdk.Core.Constants.SharedDictionary, true);
                            }
                            catch (Exception ex)
                            {
                                UnhandledExceptionManager.LogExceptionHandler(ex);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Write the data for the installer to file system before launching UpdateInstall.exe.
        /// </summary>
        static bool SerializeDataToBinaryFile(string fileName, InstallAssembliesData installAssembliesData)
        {
            // The file is usually the one GetTempFileName has just created.
            LogMessage("Serialize data to file: \"" + fileName + "\"");

            Stream streamToWrite = null;
            try
            {
                // OpenOrCreate reuses the existing empty temp file. FileShare.None keeps other
                // processes out while the data is written.
                SafeFileHandle hFileHandle = FileUtilityService.GetFileHandle(
                    fileName, 
                    FileMode.OpenOrCreate, 
                    FileAccess.Write, 
                    FileShare.None, 
                    true,
                    false);
                streamToWrite = new FileStream(hFileHandle, FileAccess.Write, 4096, false);
                // Writing starts at offset 0.
                streamToWrite.Position = 0;

                IFormatter formatter = new BinaryFormatter();
                // Writes the whole object graph with BinaryFormatter, so every object reachable
                // from installAssembliesData must be serializable.
                formatter.Serialize(streamToWrite, installAssembliesData);

                // Success
                return true;
            }
            catch (ArgumentNullException)
            {
            }
            catch (SerializationException sEx)
            {
                LogException(sEx);
            }
            finally
            {
                if (streamToWrite != null)
                    streamToWrite.Close();
            }
            // Returns false after an ArgumentNullException, which is ignored, or after a
            // SerializationException, which is logged. Other exceptions propagate to the caller,
            // and the stream is closed in every case.
            return false;
        }

        internal static void LogException(Exception ex)
        {
            UnhandledExceptionManager.LogExceptionHandler(ex);
        }

        internal static void LogMessage(string message)
        {
            // The update log sits next to the exception log, in the same directory, under its own
            // file name.
            string logFileFullName = Path.Combine(Path.GetDirectoryName(UnhandledExceptionManager.LogFileName), UPDATE_CHECK_LOG);
            try
            {
                if (File.Exists(logFileFullName))
                {
                    if ((File.GetAttributes(logFileFullName) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                    {
                        // XOR clears the ReadOnly bit here because the check above has just
                        // confirmed that it is set.
                        File.SetAttributes(logFileFullName, File.GetAttributes(logFileFullName) ^ FileAttributes.ReadOnly);
                    }
                    FileInfo fi = new FileInfo(logFileFullName);
                    // When the log is over the limit it is deleted instead of trimmed. Errors in
                    // this housekeeping are ignored, so the message is always attempted.
                    if (fi.Length > LOG_SIZE_LIMIT)
                    {
                        // Just delete it
                        File.Delete(logFileFullName);
                    }
                }
            }
            catch (Exception)
            {
            }
            // Writes the message whether or not the size check succeeded.
            UnhandledExceptionManager.LogHandler(message, logFileFullName);
        }

        internal static bool ShouldSyncUpdatesFromSharedFolder()
        {
            IPropertyService propertyService = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
            // Defaults to false when the setting is absent. Main must have registered the property
            // service first, or the lookup fails.
            return propertyService.GetProperty("SyncUpdatesFromSharedFolder", false);
        }
    }
}
