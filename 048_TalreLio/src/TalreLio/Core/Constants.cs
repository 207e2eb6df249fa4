/*
 * Supplies static settings for a Visual Studio extension: per-user folder paths, product strings,
 * registry value names and checks for files beside the assembly. Most values depend on Version,
 * which queries the shell's registry root until that succeeds, caches the parsed number and writes
 * it back to the registry on every read. UserFolderPath, ApplicationName and IsVSIX branch on that
 * version. ApplicationDirectory combines them: it reads a folder from the registry under the
 * version-specific name, and otherwise builds and creates one under the user's documents. The
 * nested classes group registry value names, the shared update folder lookup and a registry-based
 * admin check.
 */
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using Microsoft.VisualStudio.Shell.Interop;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using TalreLio.Core.Utils;

namespace TalreLio.Core
{
    public sealed partial class Constants
    {
        /// <summary>
        /// Stops instantiation from outside, so the members are reached through the type and its
        /// nested classes.
        /// </summary>
        private Constants()
        {
        }

        /// <summary>
        /// Joins the user's Personal folder with CompanyShortName; nothing is created here, so the
        /// folder may not exist until DefaultApplicationDirectory runs.
        /// </summary>
        public static string CompanyDirectory
        {
            get
            {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal),
                                    CompanyShortName);
            }
        }

        /// <summary>
        /// Creates the company folder and then the ApplicationName subfolder whenever either is
        /// missing, so every read can touch the disk and, through ApplicationName, run the Version
        /// lookup. With Version "14.0" the result is the company folder, then the VS2015 product
        /// name, then a separator.
        /// </summary>
        public static string DefaultApplicationDirectory
        {
            get
            {
                string dir = CompanyDirectory;

                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }

                dir = Path.Combine(dir, ApplicationName);

                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }

                // The trailing separator lets callers append a file name by plain concatenation;
                // the combined path ends in the product name, so the separator is added on every
                // read.
                if (!dir.EndsWith(Path.DirectorySeparatorChar.ToString()))
                {
                    dir += Path.DirectorySeparatorChar;
                }

                return dir;
            }
        }

        /// <summary>
        /// Builds the name of the registry value that ApplicationDirectory reads, one per Visual
        /// Studio version: "14.0" yields "UserFolderPath_VS2015", while a version without a case,
        /// such as "13.0" or "16.0", keeps the bare "UserFolderPath".
        /// </summary>
        public static string UserFolderPath
        {
            get
            {
                string temp = "UserFolderPath";

                switch (Constants.Version)
                {
                    case "8.0":
                        temp += "_VS2005";
                        break;
                    case "9.0":
                        temp += "_VS2008";
                        break;
                    case "10.0":
                        temp += "_VS2010";
                        break;
                    case "11.0":
                        temp += "_VS2012";
                        break;
                    case "12.0":
                        temp += "_VS2013";
                        break;
                    case "14.0":
                        temp += "_VS2015";
                        break;
                    case "15.0":
                        temp += "_VS2017";
                        break;

                    default:
                        break;
                }

                return temp;
            }
        }

        public static string ApplicationDirectory
        {
            get
            {
                string dir =
                    RegistryAccess.GetStringRegistryValue(Constants.UserFolderPath,
                                    string.Empty);

                // A folder from the registry wins and is returned exactly as stored, so unlike the
                // default it is neither created nor given a trailing separator; only a null or
                // empty value falls back to the default, which does create folders.
                if (string.IsNullOrEmpty(dir))
                {
                    dir = Constants.DefaultApplicationDirectory;
                }

                return dir;
            }
        }

        public static string ApplicationShortName
        {
            get
            {
                return "CodeIt.Right";
            }
        }

        /// <summary>
        /// Gives the per-version product name that DefaultApplicationDirectory uses as a folder
        /// name, so each Visual Studio version gets its own data folder. A version without a case,
        /// such as "16.0", shares the "10.0" name and so also shares that folder.
        /// </summary>
        public static string ApplicationName
        {
            get
            {
                switch (Version)
                {
                    case "8.0":
                        return "CodeIt.Right Enterprise for VS2005";
                    case "9.0":
                        return "CodeIt.Right Enterprise for VS2008";
                    case "10.0":
                        return "CodeIt.Right Enterprise for VS2010";
                    case "11.0":
                        return "CodeIt.Right Enterprise for VS2012";
                    case "12.0":
                        return "CodeIt.Right Enterprise for VS2013";
                    case "14.0":
                        return "CodeIt.Right Enterprise for VS2015";
                    case "15.0":
                        return "CodeIt.Right Enterprise for VS2017";
                    default:
                        return "CodeIt.Right Enterprise for VS2010";
                }
            }
        }

        public static string CompanyName
        {
            get
            {
                return Constants.CompanyShortName;
            }
        }

        /// <summary>
        /// Built anew on each read from CompanyName, as ProductDescription is from
        /// ApplicationShortName and this string.
        /// </summary>
        public static string Copyright
        {
            get
            {
                return "Copyright © 2002-2018 " + Constants.CompanyName;
            }
        }

        public static string ProductDescription
        {
            get
            {
                return "For more information about " + Constants.ApplicationShortName +
                    ", see the TalreLio website at http://www.vendor.example. " + Constants.Copyright;
            }
        }

        public static string BackupDirectory
        {
            get
            {
                return "_ciobackup";
            }
        }

        public static string HistoryFileName
        {
            get
            {
                return "history_cio.bin";
            }
        }

        /// <summary>
        /// Cache behind Version: null or empty means not yet resolved, so the shell is queried
        /// again on the next read; a non-empty value given to the setter skips the shell query
        /// entirely.
        /// </summary>
        private static string _version = string.Empty;
        /// <summary>
        /// Get the visual studio version.
        /// </summary>
        public static string Version
        {
            get
            {
                if (_version == null || _version.Length == 0)
                {
                    // A missing link anywhere in this chain (no package service, no shell, or a
                    // null property) leaves the cache empty and ends at the "12.0" fallback.
                    IPackageService packageservice =
                        (IPackageService)ServiceManager.Services.GetService(typeof(IPackageService));
                    if (packageservice != null)
                    {
                        IVsShell shell =
                            (IVsShell)packageservice.GetService(typeof(IVsShell));
                        if (shell != null)
                        {
                            object rootKey;
                            shell.GetProperty(-9002, out rootKey);
                            if (rootKey != null)
                            {
                                // The cast expects the property to be a string; any other type
                                // throws InvalidCastException here.
                                string temp = (string)rootKey;

                                if (temp.Length > 3)
                                {
                                    if (temp.Length > "\\UserSettings".Length)
                                    {
                                        // Strips a trailing "\UserSettings" in any letter case, so
                                        // that the last path segment is the version folder:
                                        // "...\14.0Exp\UserSettings" becomes "...\14.0Exp".
                                        if (temp.EndsWith("\\UserSettings", StringComparison.CurrentCultureIgnoreCase))
                                        {
                                            temp = temp.Substring(0, temp.Length - "\\UserSettings".Length);
                                        }
                                    }

                                    // Keeps only the text after the last backslash; a root with no
                                    // backslash caches nothing. Continuing the example, "14.0Exp"
                                    // ends in "exp" when lowercased, so its last three characters
                                    // are cut and "14.0" is cached.
                                    int index = temp.LastIndexOf("\\");

                                    if (index >= 0)
                                    {
                                        temp = temp.Substring(index + 1);
                                        if (temp.ToLower(CultureInfo.CurrentCulture).EndsWith("exp"))
                                        {
                                            _version = temp.Substring(0, temp.Length - 3);
                                        }
                                        else
                                        {
                                            _version = temp;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // Every read with a resolved or preset value rewrites the VSVersion registry
                // value. The write comes before the normalising below, so the first read can store
                // a raw name such as "15.0_1a2b", while later reads store the already normalised
                // "15.0".
                if (_version != null && _version.Length > 0)
                {
                    // Save it for installer package.
                    RegistryAccess.SetStringRegistryValue("VSVersion", _version);

                    if (_version == "15.0_[InstanceId]")
                    {
                        _version = "15.0";
                    }

                    // Any value longer than four characters that starts with "15.0" is reduced to
                    // "15.0": "15.0_1a2b" becomes "15.0", while "14.0" or "12.0" pass unchanged.
                    if (_version.Length > 4)
                    {
                        if (_version.StartsWith("15.0"))
                        {
                            _version = "15.0";
                        }
                    }
                    return _version;
                }

                // Fallback when nothing was resolved. It is not cached, so each later read queries
                // the shell again, and no registry write happens on this path.
                return "12.0";
            }
            set
            {
                _version = value;
            }
        }

        /// <summary>
        /// True only when Version is "15.0" and a catalog.json file sits beside the executing
        /// assembly; any other version returns false without touching the disk.
        /// </summary>
        public static bool IsVSIX
        {
            get
            {
                if (Constants.Version == "15.0")
                {
                    string temppath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                    return File.Exists(Path.Combine(temppath, "catalog.json"));
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Checks only for NLog.dll in the executing assembly's folder and does not depend on
        /// Version.
        /// </summary>
        public static bool IsAM
        {
            get
            {
                string temppath =
                    Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

                return File.Exists(Path.Combine(temppath, "NLog.dll"));
            }
        }

        /// <summary>
        /// ASCII decoding turns any byte above 127 into '?', so only 7-bit input comes back intact;
        /// GetString below decodes the same way.
        /// </summary>
        private static string BytesToStrings(byte[] c)
        {
            return Encoding.ASCII.GetString(c);
        }

        public sealed class Folder
        {
            // For visual studio updates.
            // This is a shared path which is used by all CIR versions.
            public const string CodeItRightUpdates = "CodeIt.Right Updates";

            /// <summary>
            /// Shared folder for checking for update.
            /// </summary>
            public static string SharedFolder
            {
                // The per-user registry value wins. Only when it is null or empty is the
                // machine-wide value read, and that result is returned unchanged, so callers must
                // expect that no folder is configured.
                get
                {
                    // Get the share path per user.
                    string temp =
                        TalreLio.Core.Utils.RegistryAccess.GetStringRegistryValue(
                            Constants.Property.SharedFolder, string.Empty);

                    // If shared folder is not set, get the default one from global
                    // registry value.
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

        // Property collection, to store values in registry settings.
        public sealed class Property
        {
            // Global namespace alias.
            public const string GlobalNamespaceAlias = "GlobalNamespaceAlias";

            /// <summary>
            /// Each constant in this class is the name of a registry value, used the way
            /// Folder.SharedFolder uses SharedFolder, not the setting itself; changing a string
            /// loses what is already stored under the old name.
            /// </summary>
            public const string RunUnitTesting = "RunUnitTesting";
            public const string ShowExceptionToUI = "ShowExceptionToUI";

            // To log warnings.
            public const string LogWarnings = "LogWarnings";

            // The algorithm used for calculating the hash.
            public const string HashAlgorithm = "HashAlgorithm";

            public const string InstallDir = "InstallDir";
           
            /// <summary>
            /// The constant's name differs from its string, and the registry sees only the string.
            /// </summary>
            public const string UnlockCode = "SerialNumber";
            public const string RegisteredUser = "RegisteredUser";
            public const string SendErrorReportEmailFrom = "SendErrorReportEmailFrom";

            // Indiciate message should be placed to output window.
            public const string PlaceMessagesToOutputWindow =
                "PlaceMessagesToOutputWindow";
            
            // For unit testing.
            public const string UnitTestingCommand = 
                "UnitTestingCommand";
            public const string UnitTestingUseContinuous =
                "UnitTestingUseContinuous";
            public const string UnitTestingBuildTimes =
                "UnitTestingBuildTimes";
            public const string UnitTestingStopBuild =
                "UnitTestingStopBuild";
            public const string UnitTestingTestTimes =
                "UnitTestingTestTimes";

            // Gets optimize or not.
            public const string Optimization = 
                "Optimization";

            // Detect Proxy.
            public const string DetectProxy = "DetectProxy";
            public const string ProxyHost = "ProxyHost";
            public const string ProxyPort = "ProxyPort";
            public const string ProxyRequiresAuthentication = "ProxyRequiresAuthentication";
            public const string ProxyUserName = "ProxyUserName";
            public const string ProxyPassword = "ProxyPassword";

            // Log details, like 2011-05-10 09:41:17.
            public const string LogDetails = "LogDetails";

            // Store file node name to database or not.
            public const string StoreInfoInDB = "StoreInfoInDB";

            // File patterns to exlude when load a document.
            public const string ExcludeFilePatterns = "ExcludeFilePatterns";

            // The path to cache the badly encoded file.
            public const string CacheDirectory = "CacheDirectory";

            // Length of method name in files.
            public const string UseHashedMethodNameIfExceeds = "UseHashedMethodNameIfExceeds";

            // Keep the solution's properties files in a VS folder or in its root directory.
            // NOTE: False, means will not create a VS folder. DEFAULT: False - for upgrading clients.
            // The HasSlnPropertiesFolder flag is set when this value is True.
            public const string KeepSolutionPropertiesVSFolder = "KeepSolutionPropertiesVSFolder";

            // Path to a shared folder to read update information from. A windows share 
            // or shared folder on DropBox(etc) can be used.
            // C:\Shared Folder
            // \\YourComputerName\Updates
            public const string SharedFolder = "SharedFolder";

            // This is a global value for all scheduled tasks.
            public const string NeverCheckForUpdatesSharedFolderScheduledTask =
                "NeverCheckForUpdatesSharedFolderScheduledTask";

            public const string SmtpServer = "SmtpServer";
            public const string SmtpPort = "SmtpPort";
            public const string SmtpEnableSsl = "SmtpEnableSsl";
            public const string SmtpUserName = "SmtpUserName";
            public const string SmtpPassword = "SmtpPassword";
            public const string MailFrom = "MailFrom";
            public const string MailSubjectPrefix = "MailSubjectPrefix";

            // For optional updates.
            public const string SkipVersion = "SkipVersion";

            // To run plug-in or not.
            public const string RunStyleCopPlugin = "RunStyleCopPlugin";

            // Keep Instant review profiles sync. with the on-demand profiles.
            public const string KeepIROnDemandProfilesSync = "KeepIROnDemandProfilesSync";

            // The last selected profile in Instant Review panel.
            public const string InstantReviewProfile = "InstantReviewProfile";

            // Returns the byte array of string eAdmin
            public static readonly byte[] ArrEAdmin = new byte[]
                {
                    101, 65, 100, 109, 105, 110
                };
            /// <summary>
            /// The value that IsAdmin expects is kept as ASCII bytes and turned back into text with
            /// GetString when the comparison is made.
            /// </summary>
            public static readonly byte[] ArrEAdminValue =
                Encoding.ASCII.GetBytes("ADMIN_VALUE_PLACEHOLDER");

            public static string GetString(byte[] arr)
            {
                return Encoding.ASCII.GetString(arr);
            }

            /// <summary>
            /// Under VSIX the result is the opposite of IsAM, and the registry is not read.
            /// Otherwise the value whose name is decoded from ArrEAdmin is read per user, then
            /// machine-wide when that is null or empty. The method returns true only if that value
            /// equals the decoded ArrEAdminValue text, ignoring case under the current culture.
            /// </summary>
            public static bool IsAdmin()
            {
                bool b = false;

                // Check for admin/unli user only
                // in non VSIX.
                if (Constants.IsVSIX == true)
                {
                    return !Constants.IsAM;
                }

                string temp = RegistryAccess.GetStringRegistryValue(GetString(ArrEAdmin),
                                                    string.Empty);

                if (temp == null || temp.Length == 0)
                {
                    temp =
                        RegistryAccess.GetGlobalStringRegistryValue(GetString(ArrEAdmin),
                                                    string.Empty);
                }
                // A null from both lookups counts as no match, so the method returns false.
                if (temp != null)
                {
                    if (string.Compare(temp, Constants.Property.GetString(Constants.Property.ArrEAdminValue),
                        true, CultureInfo.CurrentCulture) == 0)
                    {
                        b = true;
                    }
                }

                return b;
            }

            private static int _hashedMethodNameDefaultLength = 0;
            /// <summary>
            /// Computed on first read and cached. Zero marks "not computed", so a result of exactly
            /// zero is recomputed on each read, while a negative result is kept. The computation
            /// reads ApplicationDirectory, which may create folders and runs the Version lookup.
            /// </summary>
            public static int HashedMethodNameDefaultLength
            {
                get
                {
                    if (_hashedMethodNameDefaultLength == 0)
                    {
                        int maxLength = 250;

                        // The budget is 250 characters minus the longest expected generated path.
                        // The file part "TalreLio.GhostDoc`1000\html\.htm" is 31 characters. With a
                        // 40-character application directory that ends in a separator, the
                        // combined path is 71 characters, which gives 179. A long directory can
                        // make the result negative.
                        _hashedMethodNameDefaultLength =
                            maxLength -
                            Path.Combine(Constants.ApplicationDirectory,
                                            string.Format(
                                                       CultureInfo.CurrentCulture,
                                                       "TalreLio.GhostDoc`{0}\\html\\.htm",
                                                       new object[]
                                                            {
                                                                1000
                                                            }
                                                       )
                                                        ).Length;
                    }

                    return _hashedMethodNameDefaultLength;
                }
            }
        }

        /// <summary>
        /// LogFileName holds only the ".log" text, with no base name before it.
        /// </summary>
        public sealed class ExceptionHandling
        {
            public const string LogFileName = ".log";
        }
    }
}
