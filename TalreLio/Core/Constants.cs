/*
 * Works out the package's names, folders and host version from the Visual Studio shell, the
 * registry and the file system, and holds the registry value names used elsewhere. Version is the
 * hub: it is set from outside or read once from the shell's virtual registry root, cached in
 * m_VSVersion, normalised and written back to the registry. VersionAsInt, FullVsVersion,
 * UserFolderPath, ApplicationName and IsVSIX all derive from it. ApplicationDirectory chains
 * several of these, trying registry values first and then a folder under Documents that
 * DefaultApplicationDirectory creates on demand. Name properties test the calling assembly, so the
 * same property can return different text to different assemblies.
 */
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using Microsoft.VisualStudio.Shell.Interop;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;
using TalreLio.Core.Utils;

namespace TalreLio.Core
{
    /// <summary>
    /// Constant strings used in the VsPackage.
    /// </summary>
    public sealed partial class Constants
    {
        /// <summary>
        /// ApplicationDirectory matches this prefix against the executing assembly's file name,
        /// ignoring case. The name must be strictly longer than the prefix to match.
        /// </summary>
        const string CmdAssemblyPrefix = "TalreLio.CodeItRight.Cmd.";

        #region Settings Names
        /// <summary>
        /// ApplicationDirectory reads this registry value name first when the executing assembly's
        /// file name starts with CmdAssemblyPrefix. The stored path is returned exactly as stored.
        /// </summary>
        public const string CmdUserFolderKey = "UserFolderPath_Cmd";

        #endregion


        #region General Properties

        /// <summary>
        /// The constructor is private, so the class is used only through its static members and
        /// nested types.
        /// </summary>
        private Constants()
        {
        }

        /// <summary>
        /// <see cref="Version"/>
        /// </summary>
        private static string m_VSVersion = string.Empty;

        /// <summary>
        /// The company directory inside the user's documents folder.
        /// </summary>
        public static string CompanyDirectory
        {
            get
            {
                // Combines the user's Documents folder (SpecialFolder.Personal) with
                // CompanyShortName. Nothing is created here, so the directory may not exist yet.
                return System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), CompanyShortName);
            }
        }

        /// <summary>
        /// Creates Documents\&lt;company&gt;\&lt;application name&gt; on first use and returns it
        /// with a trailing separator, so callers can append file names directly.
        /// </summary>
        public static string DefaultApplicationDirectory
        {
            get
            {
                // Each level is checked and created in turn. Any IO error from CreateDirectory
                // propagates to the caller.
                string companyDirectory = CompanyDirectory;
                if (!Directory.Exists(companyDirectory))
                {
                    Directory.CreateDirectory(companyDirectory);
                }

                // ApplicationName is called from this assembly, so its calling-assembly test sees
                // this assembly, not the code that asked for DefaultApplicationDirectory.
                var appDirectory = System.IO.Path.Combine(companyDirectory, ApplicationName);
                if (!Directory.Exists(appDirectory))
                {
                    Directory.CreateDirectory(appDirectory);
                }

                // Ensures a trailing separator: "D:\Docs\Co\App" becomes "D:\Docs\Co\App\", and a
                // path that already ends in one is left unchanged.
                if (!appDirectory.EndsWith(Path.DirectorySeparatorChar.ToString()))
                {
                    appDirectory = appDirectory + Path.DirectorySeparatorChar;
                }

                return appDirectory;
            }
        }

        /// <summary>
        /// Builds the per-version registry value name that ApplicationDirectory reads. Each listed
        /// major version gets its own suffix, so each host version keeps a separate folder setting.
        /// A version with no case, such as 13 or anything above 17, leaves the plain
        /// "UserFolderPath" name.
        /// </summary>
        public static string UserFolderPath
        {
            get
            {
                string key = "UserFolderPath";
                // VersionAsInt reads Version, which may query the shell and write the registry the
                // first time it runs.
                switch (VersionAsInt)
                {
                    case 8:
                        key = key + "_VS2005";
                        break;
                    case 9:
                        key = key + "_VS2008";
                        break;
                    case 10:
                        key = key + "_VS2010";
                        break;
                    case 11:
                        key = key + "_VS2012";
                        break;
                    case 12:
                        key = key + "_VS2013";
                        break;
                    case 14:
                        key = key + "_VS2015";
                        break;
                    case 15:
                        key = key + "_VS2017";
                        break;
                    case 16:
                        key = key + "_VS2019";
                        break;
                    case 17:
                        key = key + "_VS2022";
                        break;
                }
                return key;
            }
        }

        /// <summary>
        /// Path to the application directory.
        /// </summary>
        public static string ApplicationDirectory
        {
            // Lookup order: the value under CmdUserFolderKey for a matching assembly, then the
            // per-version value, then the default folder.
            get
            {
                // Any exception while inspecting the assembly path or reading the first registry
                // value is swallowed, and lookup moves on to the per-version value below.
                try
                {
                    var assembly = Assembly.GetExecutingAssembly();
                    if (assembly != null)
                    {
                        var v = assembly.GetAssemblyNeutralBinaryPath();
                        if (!v.IsNullOrEmpty())
                        {
                            var fileName = v.GetFileNameWithoutExtension();
                            if (!fileName.IsNullOrEmpty())
                            {
                                // A file name equal to the prefix alone does not count as a match.
                                if (fileName.Length > CmdAssemblyPrefix.Length)
                                {
                                    // The comparison ignores case under the current culture, so
                                    // the prefix followed by "Console" matches in any letter case.
                                    if (fileName.StartsWith(CmdAssemblyPrefix, StringComparison.CurrentCultureIgnoreCase))
                                    {
                                        // An empty result means no value has been stored there,
                                        // and the normal lookup runs.
                                        var v1 = RegistryAccess.GetStringRegistryValue(CmdUserFolderKey, string.Empty);
                                        if (!v1.IsNullOrEmpty())
                                        {
                                            return v1;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }

                // This read is outside the try block, so a registry failure here propagates to the
                // caller.
                var v2 = RegistryAccess.GetStringRegistryValue(UserFolderPath, string.Empty);
                if (v2.IsNullOrEmpty())
                {
                    // Only the default path is created on disk and given a trailing separator. A
                    // registry value is returned exactly as stored.
                    v2 = DefaultApplicationDirectory;
                }
                return v2;
            }
        }

        /// <summary>
        /// "GhostDoc" for the documentation packages, "CodeIt.Right" for the analyser in the
        /// shared library; decided by the assembly that asks.
        /// </summary>
        public static string ApplicationShortName
        {
            // NoInlining keeps this getter in its own stack frame, so GetCallingAssembly reports
            // the assembly that read the property, not a frame further up after inlining.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                // Any calling assembly for which IsDocumentationAssembly is false gets
                // AnalyserApplicationShortName.
                if (!IsDocumentationAssembly(Assembly.GetCallingAssembly()))
                {
                    return AnalyserApplicationShortName;
                }
                return "GhostDoc";
            }
        }

        /// <summary>
        /// "GhostDoc for VS2005, 2008, 2010, 2012, 2013, 2015, 2017, 2019 or 2022"
        /// </summary>
        public static string ApplicationName
        {
            // NoInlining is here for the same GetCallingAssembly reason as in
            // ApplicationShortName.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                if (!IsDocumentationAssembly(Assembly.GetCallingAssembly()))
                {
                    return AnalyserApplicationName;
                }
                // This name also becomes the folder name in DefaultApplicationDirectory. Changing
                // one of these strings therefore moves where that version's files are stored.
                switch (VersionAsInt)
                {
                    case 8:
                        return "GhostDoc for VS2005";
                    case 9:
                        return "GhostDoc for VS2008";
                    case 10:
                        return "GhostDoc for VS2010";
                    case 11:
                        return "GhostDoc for VS2012";
                    case 12:
                        return "GhostDoc for VS2013";
                    case 14:
                        return "GhostDoc for VS2015";
                    case 15:
                        return "GhostDoc for VS2017";
                    case 16:
                        return "GhostDoc for VS2019";
                    case 17:
                        return "GhostDoc for VS2022";
                    // A major version with no case, such as 13 or anything above 17, gets the same
                    // name as version 15.
                    default:
                        return "GhostDoc for VS2017";
                }
            }
        }

        /// <summary>
        /// The company name.
        /// </summary>
        public static string CompanyName
        {
            get
            {
                // CompanyName returns the same value as CompanyShortName.
                return CompanyShortName;
            }
        }

        /// <summary>
        /// Copyright information on VsPackage.
        /// </summary>
        public static string Copyright
        {
            get
            {
                // Builds on CompanyName, so the two change together.
                return "Copyright © 2002-2021 " + CompanyName;
            }
        }

        /// <summary>
        /// Description for VsPackage.
        /// </summary>
        public static string ProductDescription
        {
            get
            {
                // ApplicationShortName is called from this assembly here, so the text depends on
                // how this assembly is classified, whoever reads ProductDescription.
                return "For more information about " + ApplicationShortName + ", see the TalreLio website at http://www.vendor.example. " + Copyright;
            }
        }

        /// <summary>
        /// Directory where cio backup files are saved to.
        /// </summary>
        public static string BackupDirectory
        {
            get
            {
                // This is a bare folder name, not a path, and must be combined with a base
                // directory.
                return "_ciobackup";
            }
        }

        /// <summary>
        /// The name to use for the file used as deleted/restore history.
        /// </summary>
        public static string HistoryFileName
        {
            get
            {
                // This is a bare file name, to be combined with a folder.
                return "history_cio.bin";
            }
        }

        /// <summary>
        /// <see cref="Version"/>
        /// </summary>
        public static string FullVsVersion
        {
            // For versions below 15, or when any step below fails or yields nothing, the result is
            // Version unchanged, for example "14.0".
            get
            {
                // For 15 and later the setup service supplies a finer version. The text before its
                // second dot is used, so "16.7.30607.155.D16.7" becomes "16.7" and "16.10.x"
                // becomes "16.10".
                var v = Version;
                if (VersionAsInt >= 15)
                {
                    try
                    {
                        // The setup composition service is reached through the package service,
                        // and its ProductVersion is read by reflection. A missing service or
                        // property leaves v at Version.
                        var setup = (IPackageService)ServiceManager.Services.GetService(typeof(IPackageService));
                        if (setup != null)
                        {
                            // 16.7.30607.155.D16.7
                            var setupConfig = setup.GetService(typeof(SVsSetupCompositionService));
                            if (setupConfig != null)
                            {
                                string productVersion = ReflectionUtility.GetProperty("ProductVersion", setupConfig) as string;
                                if (!productVersion.IsNullOrEmpty())
                                {
                                    // A product version of four characters or fewer is ignored,
                                    // and Version is returned.
                                    if (productVersion.Length > 4)
                                    {
                                        // The second dot is found by searching again after the
                                        // first one. With only one dot, as in "16.10", that search
                                        // returns -1 and the whole string is kept. With no dot,
                                        // both searches return -1 and the whole string is also
                                        // kept.
                                        var dot = productVersion.IndexOf('.', productVersion.IndexOf('.') + 1);
                                        v = dot > 0 ? productVersion.Substring(0, dot) : productVersion;
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // Failures are logged and the coarser Version is returned, so no exception
                        // leaves this block.
                        UnhandledExceptionManager.LogExceptionHandler("FullVsVersion: ", e);
                    }
                }

                return v;
            }
        }

        /// <summary>
        /// Version: "14.0" by default, "15.0", "16.0" or "17.0" for later versions.
        /// </summary>
        public static string Version
        {
            // Setting a value replaces the shell lookup. Setting null or empty makes the next get
            // query the shell again.
            set
            {
                m_VSVersion = value;
            }
            get
            {
                // The shell lookup runs only while nothing is cached, and a successful result is
                // kept for later calls.
                if (m_VSVersion == null || m_VSVersion.Length == 0)
                {
                    var setup = (IPackageService)ServiceManager.Services.GetService(typeof(IPackageService));
                    if (setup != null)
                    {
                        var vsShell = (IVsShell)setup.GetService(typeof(IVsShell));
                        if (vsShell != null)
                        {
                            object pvar;
                            // The last path segment of the virtual registry root names the host
                            // version, possibly followed by \UserSettings. Only pvar is used
                            // afterwards.
                            var hr = vsShell.GetProperty((int)__VSSPROPID.VSSPROPID_VirtualRegistryRoot, out pvar);
                            if (pvar != null)
                            {
                                var vsDir = (string)pvar;
                                if (vsDir.Length > 3)
                                {
                                    // Strips a trailing "\UserSettings" so the version becomes the
                                    // last segment: "...\12.0\UserSettings" becomes "...\12.0".
                                    if (vsDir.Length > @"\UserSettings".Length)
                                    {
                                        if (vsDir.EndsWith(@"\UserSettings", StringComparison.CurrentCultureIgnoreCase))
                                        {
                                            vsDir = vsDir.Substring(0, vsDir.Length - @"\UserSettings".Length);
                                        }
                                    }

                                    // If the path contains no backslash, nothing is cached and the
                                    // getter falls through to the "14.0" fallback.
                                    var idx = vsDir.LastIndexOf(@"\");
                                    if (idx >= 0)
                                    {
                                        vsDir = vsDir.Substring(idx + 1);
                                        // A root ending in "Exp" in any letter case has those
                                        // three characters removed, so "12.0Exp" gives "12.0".
                                        if (vsDir.ToLower(CultureInfo.InvariantCulture).EndsWith("exp"))
                                        {
                                            m_VSVersion = vsDir.Substring(0, vsDir.Length - 3);
                                        }
                                        else
                                        {
                                            m_VSVersion = vsDir;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                if (m_VSVersion != null)
                {
                    if (m_VSVersion.Length > 0)
                    {
                        // The registry is written before normalising and on every get that has a
                        // cached value. The first call may therefore store "16.0_abc123", and
                        // later calls store "16.0".
                        RegistryAccess.SetStringRegistryValue("VSVersion", m_VSVersion);
                        // Folds instance-specific names for 15, 16 and 17 to the bare major
                        // version. The EndsWith checks handle the literal placeholder suffix. The
                        // StartsWith checks handle real ids: "16.0_abc123" is longer than four
                        // characters and starts with "16.0", so it becomes "16.0".
                        if (m_VSVersion.EndsWith(@"15.0_[InstanceId]"))
                        {
                            m_VSVersion = @"15.0";
                        }

                        if (m_VSVersion.Length > 4)
                        {
                            if (m_VSVersion.StartsWith(@"15.0"))
                            {
                                m_VSVersion = @"15.0";
                            }
                        }

                        if (m_VSVersion.EndsWith(@"16.0_[InstanceId]"))
                        {
                            m_VSVersion = @"16.0";
                        }

                        if (m_VSVersion.Length > 4)
                        {
                            if (m_VSVersion.StartsWith(@"16.0"))
                            {
                                m_VSVersion = @"16.0";
                            }
                        }

                        if (m_VSVersion.EndsWith(@"17.0_[InstanceId]"))
                        {
                            m_VSVersion = @"17.0";
                        }

                        if (m_VSVersion.Length > 4)
                        {
                            if (m_VSVersion.StartsWith(@"17.0"))
                            {
                                m_VSVersion = @"17.0";
                            }
                        }
                        return m_VSVersion;
                    }
                }

                // This fallback is not cached, so the shell is queried again on the next get.
                return @"14.0";
            }
        }

        /// <summary>
        /// <see cref="Version"/>
        /// </summary>
        public static int VersionAsInt
        {
            // Parses the text before the first dot: "16.0" gives 16 and "12.0" gives 12. Text with
            // no dot is parsed whole. Text starting with a dot, such as ".5", or text that is not
            // a number falls back to 14.
            get
            {
                var v = Version;
                if (!v.IsNullOrEmpty())
                {
                    var i = v.IndexOf('.');
                    if (i > 0)
                    {
                        v = v.Substring(0, i);
                    }

                    if (int.TryParse(v, out int result))
                    {
                        return result;
                    }
                }

                return 14;
            }
        }

        /// <summary>
        /// Whether this is a VSIX installation (a catalog.json next to the assembly, VS2017 or later).
        /// </summary>
        public static bool IsVSIX
        {
            get
            {
                // Below version 15 the file is never looked for. From 15 on, the result depends
                // only on whether catalog.json sits in the executing assembly's folder.
                if (Constants.VersionAsInt >= 15)
                {
                    return File.Exists(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetAssemblyNeutralBinaryPath()), "catalog.json"));
                }

                return false;
            }
        }

        /// <summary>
        /// Whether NLog.dll is present next to the assembly.
        /// </summary>
        public static bool IsAM
        {
            get
            {
                // Only the presence of the file next to this assembly is checked. Its contents are
                // not read.
                return File.Exists(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetAssemblyNeutralBinaryPath()), "NLog.dll"));
            }
        }
        #endregion

        #region Static Helpers
        /// <summary>
        /// Turns an encoded byte array into text with the same helper call as Property.GetString.
        /// </summary>
        static string GetString(byte[] c)
        {
            return DragonFly.GetString(Encoding32.UTF8.GetBytes(), c);
        }

        /// <summary>
        /// True when the configuration file's root carries the format version this build writes.
        /// </summary>
        public static bool FileIsInCurrentFormat(string configFilePath)
        {
            // The reader is disposed when the check ends. A missing or malformed file throws to
            // the caller.
            using (System.Xml.XmlReader reader = System.Xml.XmlReader.Create(configFilePath))
            {
                // MoveToContent skips the declaration, comments and whitespace, so GetAttribute
                // reads from the root element.
                reader.MoveToContent();
                // The attribute is compared with a new configuration object's FormatVersion as
                // text. A root without the attribute yields null, which never matches, so that
                // file counts as not current.
                return reader.GetAttribute("formatVersion") == new TalreLio.GhostDoc.RuleConfiguration().FormatVersion.ToString();
            }
        }
        #endregion

        #region Inner classes

        /// <summary>
        /// SharedFolder is static, so no instance of Folder is needed to read it.
        /// </summary>
        public sealed class Folder
        {
            public Folder()
            {
            }

            /// <summary>
            /// Shared folder for checking for update: the user's value, else the machine's.
            /// </summary>
            public static string SharedFolder
            {
                get
                {
                    // The per-user value wins. If it is null or empty, the machine-wide value is
                    // read and returned as is.
                    string temp =
                        TalreLio.Core.Utils.RegistryAccess.GetStringRegistryValue(
                        Constants.Property.SharedFolder, string.Empty);
                    if (temp == null || temp.Length == 0)
                    {
                        temp =
                            TalreLio.Core.Utils.RegistryAccess.GetGlobalStringRegistryValue(
                            Constants.Property.SharedFolder, string.Empty);
                    }

                    return temp;
                }
            }
        }

        /// <summary>
        /// Defines the registry paths and property names used by the
        /// application
        /// </summary>
        public sealed class Property
        {
            /// <summary>
            /// "GlobalNamespaceAlias"
            /// </summary>
            public const string GlobalNamespaceAlias = "GlobalNamespaceAlias";

            /// <summary>
            /// "RunUnitTesting"
            /// </summary>
            public const string RunUnitTesting = "RunUnitTesting";

            /// <summary>
            /// "ShowExceptionToUI"
            /// </summary>
            public const string ShowExceptionToUI = "ShowExceptionToUI";

            /// <summary>
            /// "LogWarnings"
            /// </summary>
            public const string LogWarnings = "LogWarnings";

            /// <summary>
            /// "HashAlgorithm"
            /// </summary>
            public const string HashAlgorithm = "HashAlgorithm";

            /// <summary>
            /// Where the program was installed.
            /// </summary>
            public const string InstallDir = "InstallDir";

            /// <summary>
            /// The serial number.
            /// </summary>
            public const string UnlockCode = "SerialNumber";

            /// <summary>
            /// "RegisteredUser"
            /// </summary>
            public const string RegisteredUser = "RegisteredUser";

            /// <summary>
            /// "SendErrorReportEmailFrom"
            /// </summary>
            public const string SendErrorReportEmailFrom = "SendErrorReportEmailFrom";

            /// <summary>
            /// Constants without a summary follow the same pattern: the text is the registry value
            /// name, not the stored value.
            /// </summary>
            public const string PlaceMessagesToOutputWindow = "PlaceMessagesToOutputWindow";

            /// <summary>
            /// "UnitTestingCommand"
            /// </summary>
            public const string UnitTestingCommand = "UnitTestingCommand";

            /// <summary>
            /// "UnitTestingUseContinuous"
            /// </summary>
            public const string UnitTestingUseContinuous = "UnitTestingUseContinuous";

            /// <summary>
            /// "UnitTestingBuildTimes"
            /// </summary>
            public const string UnitTestingBuildTimes = "UnitTestingBuildTimes";

            /// <summary>
            /// "UnitTestingStopBuild"
            /// </summary>
            public const string UnitTestingStopBuild = "UnitTestingStopBuild";

            /// <summary>
            /// "UnitTestingTestTimes"
            /// </summary>
            public const string UnitTestingTestTimes = "UnitTestingTestTimes";

            /// <summary>
            /// "Optimization"
            /// </summary>
            public const string Optimization = "Optimization";

            /// <summary>
            /// "DetectProxy"
            /// </summary>
            public const string DetectProxy = "DetectProxy";

            /// <summary>
            /// "ProxyHost"
            /// </summary>
            public const string ProxyHost = "ProxyHost";

            /// <summary>
            /// "ProxyPort"
            /// </summary>
            public const string ProxyPort = "ProxyPort";

            /// <summary>
            /// "ProxyRequiresAuthentication"
            /// </summary>
            public const string ProxyRequiresAuthentication = "ProxyRequiresAuthentication";

            /// <summary>
            /// "ProxyUserName"
            /// </summary>
            public const string ProxyUserName = "ProxyUserName";

            /// <summary>
            /// "ProxyPassword"
            /// </summary>
            public const string ProxyPassword = "ProxyPassword";

            public const string LogDetails = "LogDetails";

            public const string StoreInfoInDB = "StoreInfoInDB";

            public const string ExcludeFilePatterns = "ExcludeFilePatterns";

            public const string CacheDirectory = "CacheDirectory";

            public const string UseHashedMethodNameIfExceeds = "UseHashedMethodNameIfExceeds";

            public const string KeepSolutionPropertiesVSFolder = "KeepSolutionPropertiesVSFolder";

            public const string LoadProjectInUIThread = "LoadProjectInUIThread";

            /// <summary>
            /// Folder.SharedFolder reads this name from the user registry first, then from the
            /// machine registry.
            /// </summary>
            public const string SharedFolder = "SharedFolder";

            public const string NeverCheckForUpdatesSharedFolderScheduledTask = "NeverCheckForUpdatesSharedFolderScheduledTask";

            /// <summary>
            /// "SmtpServer"
            /// </summary>
            public const string SmtpServer = "SmtpServer";

            /// <summary>
            /// "SmtpPort"
            /// </summary>
            public const string SmtpPort = "SmtpPort";

            /// <summary>
            /// "SmtpEnableSsl"
            /// </summary>
            public const string SmtpEnableSsl = "SmtpEnableSsl";

            /// <summary>
            /// "SmtpUserName"
            /// </summary>
            public const string SmtpUserName = "SmtpUserName";

            /// <summary>
            /// "SmtpPassword"
            /// </summary>
            public const string SmtpPassword = "SmtpPassword";

            /// <summary>
            /// "MailFrom"
            /// </summary>
            public const string MailFrom = "MailFrom";

            /// <summary>
            /// "MailSubjectPrefix"
            /// </summary>
            public const string MailSubjectPrefix = "MailSubjectPrefix";

            /// <summary>
            /// "SkipVersion"
            /// </summary>
            public const string SkipVersion = "SkipVersion";

            /// <summary>
            /// "RunStyleCopPlugin"
            /// </summary>
            public const string RunStyleCopPlugin = "RunStyleCopPlugin";

            /// <summary>
            /// "KeepIROnDemandProfilesSync"
            /// </summary>
            public const string KeepIROnDemandProfilesSync = "KeepIROnDemandProfilesSync";

            /// <summary>
            /// "InstantReviewProfile"
            /// </summary>
            public const string InstantReviewProfile = "InstantReviewProfile";

            #region Settings
            /// <summary>
            /// These arrays are used only through GetString in IsAdmin. The first becomes the
            /// registry value name, and the second the text that value must equal.
            /// </summary>
            public static readonly byte[] ArrEAdmin = new byte[] { 69, 65, 100, 109, 105, 110 };
            public static readonly byte[] ArrEAdminValue = new byte[] { 80, 76, 65, 67, 69, 72, 79, 76, 68, 69, 82 };
            /// <summary>
            /// Cache for HashedMethodNameDefaultLength, where 0 means not yet computed.
            /// </summary>
            private static int m_hmnDefaultLength = 0;
            #endregion

            public Property()
            {
            }

            /// <summary>
            /// Same conversion as the outer private GetString. IsAdmin uses it to turn the encoded
            /// arrays into text before reading the registry.
            /// </summary>
            public static string GetString(byte[] arr)
            {
                return DragonFly.GetString(Encoding32.UTF8.GetBytes(), arr);
            }

            /// <summary>
            /// In a VSIX installation the registry is not consulted: the result is true exactly
            /// when IsAM is false. Otherwise the user value is read, with the machine value used if
            /// the user value is empty. It is compared with the expected text, ignoring case under
            /// the invariant culture.
            /// </summary>
            public static bool IsAdmin()
            {
                var result = false;

                if (Constants.IsVSIX)
                {
                    return !Constants.IsAM;
                }

                var aa = RegistryAccess.GetStringRegistryValue(Property.GetString(ArrEAdmin), string.Empty);
                if (aa == null || aa.Length == 0)
                {
                    aa = RegistryAccess.GetGlobalStringRegistryValue(Property.GetString(ArrEAdmin), string.Empty);
                }

                // If both reads return null, the result stays false.
                if (aa != null)
                {
                    if (string.Compare(aa, Property.GetString(ArrEAdminValue), true, CultureInfo.InvariantCulture) == 0)
                    {
                        result = true;
                    }
                }

                return result;
            }

            /// <summary>
            /// Computes 250 minus the length of a sample HTML path under the temp folder, once,
            /// then caches it. With temp path "C:\Temp\" (8 characters) and the 32-character
            /// formatted name, the path is 40 characters, giving 210. A temp path over 218
            /// characters gives a negative value, which is also cached. A result of exactly 0 is
            /// recomputed on each call.
            /// </summary>
            public static int HashedMethodNameDefaultLength
            {
                get
                {
                    if (m_hmnDefaultLength == 0)
                    {
                        m_hmnDefaultLength = 250 - Path.Combine(Path.GetTempPath(), string.Format(System.Globalization.CultureInfo.InvariantCulture, @"TalreLio.GhostDoc`{0}\html\.htm", 1000.ToString())).Length;
                    }

                    return m_hmnDefaultLength;
                }
            }
        }

        public sealed class ExceptionHandling
        {
            /// <summary>
            /// Holds only the extension text, with no base name.
            /// </summary>
            public const string LogFileName = ".log";

            public ExceptionHandling()
            {
            }
        }
        #endregion
    }
}
