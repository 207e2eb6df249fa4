/*
 * Reads, writes and deletes the application's registry settings under HKEY_CURRENT_USER and
 * HKEY_LOCAL_MACHINE, and finds the devenv.exe of an installed Visual Studio. The per-application
 * methods work on SOFTWARE\<CompanyShortName>\<ApplicationRegistryKey> and the company methods on
 * SOFTWARE\<CompanyShortName>, with the SOFTWARE part taken from GetKeyPathRoot. The local-machine
 * lookups and the current-user company helpers try a WOW6432node path first and fall back to the
 * plain path when that key does not open. Getters hand back the caller's default when a name, key
 * or value is missing, and many open, read and write failures are logged through
 * UnhandledExceptionManager or ignored instead of reaching the caller. SetCID, GetCID and
 * CheckForFooValue are built on top of these helpers.
 */
namespace TalreLio.Core.Utils
{
    using System;
    using System.IO;
    using Microsoft.Win32;
    using TalreLio.CodeObjectModel.Reflection;
    using TalreLio.Core;
    using TalreLio.Core.ExceptionHandling;
    using TalreLio.Core.Services;

    public sealed partial class RegistryAccess
    {
        /// <summary>
        /// Format template for the plain Visual Studio key under HKEY_LOCAL_MACHINE;
        /// GetDevenvPath(version) fills {0} with a trimmed version, so "14.0" gives
        /// SOFTWARE\Microsoft\VisualStudio\14.0, whose InstallDir value is then read.
        /// </summary>
        private const string keyVisualStudioPathRoot =
            @"SOFTWARE\Microsoft\VisualStudio\{0}";

        /// <summary>
        /// Same template with the WOW6432node segment; GetDevenvPath(version) tries this path first
        /// and uses keyVisualStudioPathRoot only when this key cannot be opened.
        /// </summary>
        private const string keyVisualStudioWow6432PathRoot =
            @"SOFTWARE\WOW6432node\Microsoft\VisualStudio\{0}";

        private static string visualStudioVersion;

        /// <summary>
        /// The private constructor stops code outside the class from creating instances, so callers
        /// reach this class through its static members.
        /// </summary>
        private RegistryAccess()
        {
        }

        /// <summary>
        /// Returns the string value named key from
        /// HKEY_CURRENT_USER\SOFTWARE\&lt;company&gt;\&lt;application&gt;, or defaultValue when the
        /// company name is null or empty, the company or application key is absent, or no value has
        /// that name. It scans the value names instead of calling GetValue directly, so a lookup
        /// only succeeds when one of the stored names matches key exactly.
        /// </summary>
        public static string GetStringRegistryValue(string key, string defaultValue)
        {
            if (Constants.CompanyShortName != null)
            {
                if (Constants.CompanyShortName.Length > 0)
                {
                    // The company key is opened on the result of opening SOFTWARE, read-only
                    // (false), so nothing is created here; a missing company key leaves topKey
                    // null and the method falls through to the default.
                    RegistryKey topKey = Registry.CurrentUser.OpenSubKey(
                        GetKeyPathRoot(), false).OpenSubKey(
                        Constants.CompanyShortName, false);
                    if (topKey != null)
                    {
                        if (Constants.ApplicationRegistryKey != null)
                        {
                            RegistryKey appKey = topKey.OpenSubKey(
                                Constants.ApplicationRegistryKey, false);
                            if (appKey != null)
                            {
                                String[] tmpStrRegValueArray =
                                    appKey.GetValueNames();
                                if (tmpStrRegValueArray != null)
                                {
                                    foreach (String strRegValue in
                                        tmpStrRegValueArray)
                                    {
                                        // String.Equals is an ordinal, case-sensitive comparison,
                                        // so a key of "foo" does not match a stored name "Foo"
                                        // even though registry names are case-insensitive; the
                                        // caller gets defaultValue in that case.
                                        if (strRegValue.Equals(key))
                                        {
                                            // The cast expects a string value; the first matching
                                            // name wins, and the loop ends with the return.
                                            return (String)appKey.GetValue(
                                                strRegValue);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Reached whenever any step above did not find something, so callers can rely on
            // receiving defaultValue rather than null for a missing setting, unless they passed
            // null themselves.
            return defaultValue;
        }

        /// <summary>
        /// Removes the value named key from
        /// HKEY_CURRENT_USER\SOFTWARE\&lt;company&gt;\&lt;application&gt; and does nothing when the
        /// company name is empty or either key is missing; it follows the same key chain as
        /// GetStringRegistryValue.
        /// </summary>
        public static void DeleteStringRegistryValue(string key)
        {
            if (Constants.CompanyShortName != null)
            {
                if (Constants.CompanyShortName.Length > 0)
                {
                    RegistryKey topKey = Registry.CurrentUser.OpenSubKey(
                        GetKeyPathRoot(), false).OpenSubKey(
                        Constants.CompanyShortName, false);
                    if (topKey != null)
                    {
                        if (Constants.ApplicationRegistryKey != null)
                        {
                            // The application key is opened writable (true) here, unlike the read
                            // path, because DeleteValue needs write access to the key.
                            RegistryKey appKey = topKey.OpenSubKey(
                                Constants.ApplicationRegistryKey, true);
                            if (appKey != null)
                            {
                                String[] tmpStrRegValueArray =
                                    appKey.GetValueNames();
                                if (tmpStrRegValueArray != null)
                                {
                                    foreach (String strRegValue in
                                        tmpStrRegValueArray)
                                    {
                                        if (strRegValue.Equals(key))
                                        {
                                            // The false argument tells DeleteValue not to throw
                                            // when the value is absent; the name scan before it
                                            // means the call only runs when an exact-case match
                                            // was seen.
                                            appKey.DeleteValue(key, false);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes the value named key from the application key under HKEY_LOCAL_MACHINE, trying
        /// SOFTWARE\WOW6432node\&lt;company&gt;\&lt;application&gt; and then
        /// SOFTWARE\&lt;company&gt;\&lt;application&gt;. Opening a local-machine key for writing
        /// can throw when the process lacks the rights; such exceptions are logged and the method
        /// then does nothing.
        /// </summary>
        public static void DeleteGlobalStringRegistryValue(string key)
        {
            if (Constants.CompanyShortName != null)
            {
                if (Constants.CompanyShortName.Length > 0)
                {
                    if (Constants.ApplicationRegistryKey != null)
                    {
                        RegistryKey appKey = null;
                        try
                        {
                            // The WOW6432node path is tried first; its exception is logged and,
                            // like a null result, leads on to the plain path below.
                            appKey = Registry.LocalMachine.OpenSubKey(
                                string.Format(
                                    @"{0}\WOW6432node\{1}\{2}",
                                    GetKeyPathRoot(),
                                    Constants.CompanyShortName,
                                    Constants.ApplicationRegistryKey), true);
                        }
                        catch (Exception ex)
                        {
                            UnhandledExceptionManager.LogExceptionHandler(ex);
                        }
                        // Fallback to the path without WOW6432node, used when the first open
                        // returned null or threw.
                        if (appKey == null)
                        {
                            try
                            {
                                appKey = Registry.LocalMachine.OpenSubKey(
                                    string.Format(
                                        @"{0}\{1}\{2}",
                                        GetKeyPathRoot(),
                                        Constants.CompanyShortName,
                                        Constants.ApplicationRegistryKey), true);
                            }
                            catch (Exception ex)
                            {
                                UnhandledExceptionManager.LogExceptionHandler(ex);
                            }
                        }
                        // Only a key that opened on one of the two paths is searched; otherwise
                        // the call ends silently.
                        if (appKey != null)
                        {
                            String[] tmpStrRegValueArray =
                                appKey.GetValueNames();
                            if (tmpStrRegValueArray != null)
                            {
                                foreach (String strRegValue in
                                    tmpStrRegValueArray)
                                {
                                    if (strRegValue.Equals(key))
                                    {
                                        appKey.DeleteValue(key, false);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads the string value named key from the application key under HKEY_LOCAL_MACHINE,
        /// WOW6432node path first, opened read-only. It returns defaultValue when the company name
        /// is empty, neither key opens, the value is missing, or reading or casting the value
        /// throws (the exception is logged).
        /// </summary>
        public static string GetGlobalStringRegistryValue(string key, string defaultValue)
        {
            if (Constants.CompanyShortName != null)
            {
                if (Constants.CompanyShortName.Length > 0)
                {
                    if (Constants.ApplicationRegistryKey != null)
                    {
                        RegistryKey appKey = null;
                        try
                        {
                            appKey = Registry.LocalMachine.OpenSubKey(
                                string.Format(
                                    @"{0}\WOW6432node\{1}\{2}",
                                    GetKeyPathRoot(),
                                    Constants.CompanyShortName,
                                    Constants.ApplicationRegistryKey), false);
                        }
                        catch (Exception ex)
                        {
                            UnhandledExceptionManager.LogExceptionHandler(ex);
                        }
                        if (appKey == null)
                        {
                            try
                            {
                                appKey = Registry.LocalMachine.OpenSubKey(
                                    string.Format(
                                        @"{0}\{1}\{2}",
                                        GetKeyPathRoot(),
                                        Constants.CompanyShortName,
                                        Constants.ApplicationRegistryKey), false);
                            }
                            catch (Exception ex)
                            {
                                UnhandledExceptionManager.LogExceptionHandler(ex);
                            }
                        }
                        if (appKey != null)
                        {
                            object regValueObject = null;
                            try
                            {
                                // Unlike the current-user getter, this looks the value up by name
                                // with GetValue instead of scanning the value names, so the lookup
                                // follows the registry's own case-insensitive name matching.
                                regValueObject = appKey.GetValue(key);
                                if (regValueObject != null)
                                {
                                    return (String)regValueObject;
                                }
                            }
                            catch (Exception ex)
                            {
                                UnhandledExceptionManager.LogExceptionHandler(ex);
                            }
                        }
                    }
                }
            }
            return defaultValue;
        }

        /// <summary>
        /// Reads value from SOFTWARE\WOW6432node\&lt;key&gt; or, failing that, SOFTWARE\&lt;key&gt;
        /// under HKEY_LOCAL_MACHINE, where key is any relative path the caller supplies rather than
        /// the company key. Failures while opening are ignored without logging; a failed read or
        /// cast is logged, and defaultValue is returned in every case that does not yield a string.
        /// </summary>
        public static string GetLMStringRegistryValue(string key, string value, string defaultValue)
        {
            RegistryKey appKey = null;
            try
            {
                // For example, key "Acme\Tool" opens SOFTWARE\WOW6432node\Acme\Tool; an exception
                // here leaves appKey null so the plain path below is tried.
                appKey = Registry.LocalMachine.OpenSubKey(
                    string.Format(
                        @"{0}\WOW6432node\{1}",
                        GetKeyPathRoot(),
                        key), false);
            }
            catch (Exception)
            {
            }

            if (appKey == null)
            {
                try
                {
                    appKey = Registry.LocalMachine.OpenSubKey(
                        string.Format(
                            @"{0}\{1}",
                            GetKeyPathRoot(),
                            key), false);
                }
                catch (Exception)
                {
                }
            }
            if (appKey != null)
            {
                object regValueObject = null;
                try
                {
                    regValueObject = appKey.GetValue(value);
                    if (regValueObject != null)
                    {
                        return (String)regValueObject;
                    }
                }
                catch (Exception ex)
                {
                    UnhandledExceptionManager.LogExceptionHandler(ex);
                }
            }
            return defaultValue;
        }

        /// <summary>
        /// Tells whether HKEY_CURRENT_USER\SOFTWARE\&lt;company&gt;\&lt;application&gt; exists,
        /// opening each level read-only so nothing is created; it returns false as soon as a level
        /// is missing.
        /// </summary>
        public static bool IsRegistryKeyExist()
        {
            RegistryKey topKey = Registry.CurrentUser.OpenSubKey(
                GetKeyPathRoot(), false);
            if (topKey != null)
            {
                RegistryKey company = topKey.OpenSubKey(
                    Constants.CompanyShortName, false);
                if (company != null)
                {
                    if (company.OpenSubKey(Constants.ApplicationRegistryKey,
                            false) != null)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Tells whether the current-user application key holds a value named value; the same key
        /// chain as IsRegistryKeyExist is walked first.
        /// </summary>
        public static bool IsRegistryKeyValueExist(string value)
        {
            RegistryKey topKey = Registry.CurrentUser.OpenSubKey(
                GetKeyPathRoot(), false);
            if (topKey != null)
            {
                RegistryKey company = topKey.OpenSubKey(
                    Constants.CompanyShortName, false);
                if (company != null)
                {
                    RegistryKey appKey =
                        company.OpenSubKey(Constants.ApplicationRegistryKey,
                            false);
                    if (appKey != null)
                    {
                        // Any stored value counts, whatever its type; only a missing value or key
                        // yields false.
                        if (appKey.GetValue(value) != null)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Stores strValue under the name key in
        /// HKEY_CURRENT_USER\SOFTWARE\&lt;company&gt;\&lt;application&gt;. SOFTWARE is opened
        /// writable and CreateSubKey opens or creates the company and application keys, so unlike
        /// the getters this creates missing keys before writing.
        /// </summary>
        public static void SetStringRegistryValue(string key, string strValue)
        {
            RegistryKey topKey = Registry.CurrentUser.OpenSubKey(
                GetKeyPathRoot(), true).CreateSubKey(Constants.CompanyShortName);
            if (topKey != null)
            {
                RegistryKey appKey = topKey.CreateSubKey(
                    Constants.ApplicationRegistryKey);
                if (appKey != null)
                {
                    // Passing a string to SetValue stores it as a string value, which
                    // GetStringRegistryValue can later read back with its string cast.
                    appKey.SetValue(key, strValue);
                }
            }
        }

        /// <summary>
        /// Writes an integer directly on the current-user company key, creating that key when
        /// absent; SetValue with an int stores a 32-bit DWORD value.
        /// </summary>
        public static void SetCompanyIntegerRegistryValue(string key, int value)
        {
            RegistryKey topKey = Registry.CurrentUser.OpenSubKey(
                GetKeyPathRoot(), true).CreateSubKey(Constants.CompanyShortName);
            if (topKey != null)
            {
                topKey.SetValue(key, value);
            }
        }

        /// <summary>
        /// Deletes the value named key from the current-user company key; because CreateSubKey is
        /// used to reach it, the company key is created if it did not exist, and the false argument
        /// makes a missing value a no-op.
        /// </summary>
        public static void DeleteCompanyRegistryValue(string key)
        {
            RegistryKey topKey = Registry.CurrentUser.OpenSubKey(
                GetKeyPathRoot(), true).CreateSubKey(Constants.CompanyShortName);
            if (topKey != null)
            {
                topKey.DeleteValue(key, false);
            }
        }

        /// <summary>
        /// Reads a string value from the company key itself (not the application key) under
        /// HKEY_LOCAL_MACHINE, WOW6432node path first. Open and read failures are logged and give
        /// defaultValue, as do a null or empty company name and a missing value.
        /// </summary>
        public static string GetLocalMachineCompanyValue(string value, string defaultValue)
        {
            if (Constants.CompanyShortName != null)
            {
                if (Constants.CompanyShortName.Length > 0)
                {
                    RegistryKey companyKey = null;
                    try
                    {
                        companyKey = Registry.LocalMachine.OpenSubKey(
                            string.Format(
                                @"{0}\WOW6432node\{1}",
                                GetKeyPathRoot(),
                                Constants.CompanyShortName), false);
                    }
                    catch (Exception ex)
                    {
                        UnhandledExceptionManager.LogExceptionHandler(ex);
                    }

                    if (companyKey == null)
                    {
                        try
                        {
                            companyKey = Registry.LocalMachine.OpenSubKey(
                                string.Format(
                                    @"{0}\{1}",
                                    GetKeyPathRoot(),
                                    Constants.CompanyShortName), false);
                        }
                        catch (Exception ex)
                        {
                            UnhandledExceptionManager.LogExceptionHandler(ex);
                        }
                    }

                    // Only a key from one of the two paths is read; when both attempts failed the
                    // method falls through to defaultValue.
                    if (companyKey != null)
                    {
                        object regValueObject = null;
                        try
                        {
                            regValueObject = companyKey.GetValue(value);
                            if (regValueObject != null)
                            {
                                return (String)regValueObject;
                            }
                        }
                        catch (Exception ex)
                        {
                            UnhandledExceptionManager.LogExceptionHandler(ex);
                        }
                    }
                }
            }
            return defaultValue;
        }

        /// <summary>
        /// Writes a string value on the HKEY_LOCAL_MACHINE company key, WOW6432node path first and
        /// plain path second, both opened writable. The key is not created: when neither path
        /// opens, for instance because it is missing or the process lacks write rights, the value
        /// is silently not stored.
        /// </summary>
        public static void SetLocalMachineCompanyValue(string name, string value)
        {
            if (Constants.CompanyShortName != null)
            {
                if (Constants.CompanyShortName.Length > 0)
                {
                    RegistryKey companyKey = null;
                    try
                    {
                        companyKey = Registry.LocalMachine.OpenSubKey(
                            string.Format(
                                @"{0}\WOW6432node\{1}",
                                GetKeyPathRoot(),
                                Constants.CompanyShortName), true);
                    }
                    catch (Exception ex)
                    {
                        UnhandledExceptionManager.LogExceptionHandler(ex);
                    }

                    if (companyKey == null)
                    {
                        try
                        {
                            companyKey = Registry.LocalMachine.OpenSubKey(
                                string.Format(
                                    @"{0}\{1}",
                                    GetKeyPathRoot(),
                                    Constants.CompanyShortName), true);
                        }
                        catch (Exception ex)
                        {
                            UnhandledExceptionManager.LogExceptionHandler(ex);
                        }
                    }

                    if (companyKey != null)
                    {
                        try
                        {
                            // A failure here, such as access being denied, is logged and
                            // swallowed, so callers cannot tell from this method whether the write
                            // happened.
                            companyKey.SetValue(name, value);
                        }
                        catch (Exception ex)
                        {
                            UnhandledExceptionManager.LogExceptionHandler(ex);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes a string value on the HKEY_LOCAL_MACHINE application key, trying the WOW6432node
        /// path and then the plain path. As with SetLocalMachineCompanyValue, the key must already
        /// exist; missing keys and failed opens or writes are logged or skipped without an
        /// exception reaching the caller.
        /// </summary>
        public static void SetGlobalStringRegistryValue(string name, string value)
        {
            if (Constants.CompanyShortName != null)
            {
                if (Constants.CompanyShortName.Length > 0)
                {
                    if (Constants.ApplicationRegistryKey != null)
                    {
                        RegistryKey appKey = null;
                        try
                        {
                            appKey = Registry.LocalMachine.OpenSubKey(
                                string.Format(
                                    @"{0}\WOW6432node\{1}\{2}",
                                    GetKeyPathRoot(),
                                    Constants.CompanyShortName,
                                    Constants.ApplicationRegistryKey), true);
                        }
                        catch (Exception ex)
                        {
                            UnhandledExceptionManager.LogExceptionHandler(ex);
                        }

                        if (appKey == null)
                        {
                            try
                            {
                                appKey = Registry.LocalMachine.OpenSubKey(
                                    string.Format(
                                        @"{0}\{1}\{2}",
                                        GetKeyPathRoot(),
                                        Constants.CompanyShortName,
                                        Constants.ApplicationRegistryKey), true);
                            }
                            catch (Exception ex)
                            {
                                UnhandledExceptionManager.LogExceptionHandler(ex);
                            }
                        }

                        if (appKey != null)
                        {
                            try
                            {
                                appKey.SetValue(name, value);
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
        /// Reads a string value from the company key under HKEY_CURRENT_USER, trying
        /// SOFTWARE\WOW6432node\&lt;company&gt; before SOFTWARE\&lt;company&gt;. It returns
        /// defaultValue for an empty company name, missing keys or value, or a logged failure while
        /// reading or casting.
        /// </summary>
        public static string GetCurrentUserCompanyValue(string value, string defaultValue)
        {
            if (Constants.CompanyShortName != null)
            {
                if (Constants.CompanyShortName.Length > 0)
                {
                    RegistryKey companyKey = null;
                    try
                    {
                        companyKey = Registry.CurrentUser.OpenSubKey(
                            string.Format(
                                @"{0}\WOW6432node\{1}",
                                GetKeyPathRoot(),
                                Constants.CompanyShortName), false);
                    }
                    catch (Exception ex)
                    {
                        UnhandledExceptionManager.LogExceptionHandler(ex);
                    }

                    if (companyKey == null)
                    {
                        try
                        {
                            companyKey = Registry.CurrentUser.OpenSubKey(
                                string.Format(
                                    @"{0}\{1}",
                                    GetKeyPathRoot(),
                                    Constants.CompanyShortName), false);
                        }
                        catch (Exception ex)
                        {
                            UnhandledExceptionManager.LogExceptionHandler(ex);
                        }
                    }

                    if (companyKey != null)
                    {
                        object regValueObject = null;
                        try
                        {
                            regValueObject = companyKey.GetValue(value);
                            if (regValueObject != null)
                            {
                                return (String)regValueObject;
                            }
                        }
                        catch (Exception ex)
                        {
                            UnhandledExceptionManager.LogExceptionHandler(ex);
                        }
                    }
                }
            }
            return defaultValue;
        }

        /// <summary>
        /// Writes a string value on the current-user company key found on the WOW6432node or plain
        /// path. Unlike SetCompanyIntegerRegistryValue it uses OpenSubKey, so an absent company key
        /// means nothing is written; failures are logged.
        /// </summary>
        public static void SetCurrentUserCompanyValue(string name, string value)
        {
            if (Constants.CompanyShortName != null)
            {
                if (Constants.CompanyShortName.Length > 0)
                {
                    RegistryKey companyKey = null;
                    try
                    {
                        companyKey = Registry.CurrentUser.OpenSubKey(
                            string.Format(
                                @"{0}\WOW6432node\{1}",
                                GetKeyPathRoot(),
                                Constants.CompanyShortName), true);
                    }
                    catch (Exception ex)
                    {
                        UnhandledExceptionManager.LogExceptionHandler(ex);
                    }

                    if (companyKey == null)
                    {
                        try
                        {
                            companyKey = Registry.CurrentUser.OpenSubKey(
                                string.Format(
                                    @"{0}\{1}",
                                    GetKeyPathRoot(),
                                    Constants.CompanyShortName), true);
                        }
                        catch (Exception ex)
                        {
                            UnhandledExceptionManager.LogExceptionHandler(ex);
                        }
                    }

                    if (companyKey != null)
                    {
                        try
                        {
                            companyKey.SetValue(name, value);
                        }
                        catch (Exception ex)
                        {
                            UnhandledExceptionManager.LogExceptionHandler(ex);
                        }
                    }
                }
            }
        }

        public static void SetCID()
        {
            // Reads the CID from the local-machine company key with an empty default, so both a
            // missing value and an empty stored string count as not set.
            if (GetLocalMachineCompanyValue("CID", string.Empty).Length == 0)
            {
                // Stores a fresh GUID in its default hyphenated 36-character form; when the write
                // is skipped because the key cannot be opened, GetCID keeps returning an empty
                // string and every later SetCID call tries again with a new GUID.
                SetLocalMachineCompanyValue("CID",
                    Guid.NewGuid().ToString());
            }
        }

        public static string GetCID()
        {
            // Returns the value SetCID stored, or an empty string when none is present or it
            // cannot be read.
            return GetLocalMachineCompanyValue("CID", string.Empty);
        }

        /// <summary>
        /// Finds devenv.exe, first by asking the Visual Studio shell for its install directory
        /// through the IPackageService service, then by probing registry entries for versions
        /// "17.0" down to "8.0" and keeping the first path whose file exists. If none exists, the
        /// unchecked result for "8.0" is returned, which may be a path to a missing file or null.
        /// </summary>
        public static string GetDevenvPath()
        {
            // ServiceManager.Services may not provide the package service, for example outside the
            // IDE; a null service skips straight to the registry probes.
            IPackageService service = 
                (IPackageService)ServiceManager.Services.GetService(
                typeof(IPackageService));
            object devenvPathObject = null;
            if (service != null)
            {
                Microsoft.VisualStudio.Shell.Interop.IVsShell shell =
                    (Microsoft.VisualStudio.Shell.Interop.IVsShell)
                    service.GetService(typeof(
                    Microsoft.VisualStudio.Shell.Interop.IVsShell));
                if (shell != null)
                {
                    // VSSPROPID_InstallDirectory asks the running shell for its install folder;
                    // the returned code in ret is not examined, only whether the out value was
                    // filled.
                    int ret = shell.GetProperty(
                        (int)Microsoft.VisualStudio.Shell.Interop.__VSSPROPID.VSSPROPID_InstallDirectory,
                        out devenvPathObject);
                    if (devenvPathObject != null)
                    {
                        // The install directory is joined with the executable name, so a folder of
                        // C:\VS\Common7\IDE gives C:\VS\Common7\IDE\devenv.exe.
                        return Path.Combine((string)devenvPathObject, "devenv.exe");
                    }
                }
            }
            // From here the versions are probed newest first; each call can return null when no
            // registry key or value is found, and File.Exists rules out stale entries whose folder
            // was removed.
            String devenvPath = GetDevenvPath("17.0");
            if (devenvPath != null)
            {
                if (File.Exists(devenvPath))
                {
                    return devenvPath;
                }
            }
            devenvPath = GetDevenvPath("16.0");
            if (devenvPath != null)
            {
                if (File.Exists(devenvPath))
                {
                    return devenvPath;
                }
            }
            devenvPath = GetDevenvPath("15.0");
            if (devenvPath != null)
            {
                if (File.Exists(devenvPath))
                {
                    return devenvPath;
                }
            }
            devenvPath = GetDevenvPath("14.0");
            if (devenvPath != null)
            {
                if (File.Exists(devenvPath))
                {
                    return devenvPath;
                }
            }
            devenvPath = GetDevenvPath("12.0");
            if (devenvPath != null)
            {
                if (File.Exists(devenvPath))
                {
                    return devenvPath;
                }
            }
            devenvPath = GetDevenvPath("11.0");
            if (devenvPath != null)
            {
                if (File.Exists(devenvPath))
                {
                    return devenvPath;
                }
            }
            devenvPath = GetDevenvPath("10.0");
            if (devenvPath != null)
            {
                if (File.Exists(devenvPath))
                {
                    return devenvPath;
                }
            }
            devenvPath = GetDevenvPath("9.0");
            if (devenvPath != null)
            {
                if (File.Exists(devenvPath))
                {
                    return devenvPath;
                }
            }
            devenvPath = GetDevenvPath("8.0");
            if (devenvPath != null)
            {
                if (File.Exists(devenvPath))
                {
                    return devenvPath;
                }
            }
            // Final fallback with no existence check, so callers must be ready for a missing file
            // or null.
            return GetDevenvPath("8.0");
        }

        /// <summary>
        /// Builds the devenv.exe path for one Visual Studio version from HKEY_LOCAL_MACHINE,
        /// falling back to the running Visual Studio's version when version is null or empty. The
        /// version is trimmed to its major.minor form, a special lookup covers "15.0", and
        /// otherwise the InstallDir value of the WOW6432node or plain Visual Studio key is used;
        /// null is returned when nothing is found.
        /// </summary>
        public static string GetDevenvPath(string version)
        {
            if (version == null || version.Length == 0)
            {
                // GetVisualStudioVersion can itself return null, in which case no lookup happens
                // and the method returns null.
                version = GetVisualStudioVersion();
            }
            if (version != null)
            {
                // Two-digit majors listed here keep four characters and everything else keeps
                // three: "14.0.25420.1" becomes "14.0", "16.0" stays "16.0", and "9.0.30729"
                // becomes "9.0"; the Length check ensures at least three characters precede the
                // comparison.
                if (version.Length > 2 &&
                    (version.StartsWith("10.", StringComparison.Ordinal) ||
                    version.StartsWith("11.", StringComparison.Ordinal) ||
                    version.StartsWith("12.", StringComparison.Ordinal) ||
                    version.StartsWith("14.", StringComparison.Ordinal) ||
                    version.StartsWith("15.", StringComparison.Ordinal) ||
                    version.StartsWith("16.", StringComparison.Ordinal)))
                {
                    version = version.Substring(0, 4);
                }
                else
                {
                    version = version.Substring(0, 3);
                }
            }
            string devenvPath = null;
            if (version != null)
            {
                UnhandledExceptionManager.LogHandler(
                    "GetDevenvPath-> version = " + version);
                // For "15.0" the install folder is read first from the side-by-side key, where the
                // value named "15.0" holds the root of the installation rather than the IDE
                // folder.
                if (version.Equals("15.0"))
                {
                    try
                    {
                        RegistryKey buildNumberKey =
                            Registry.LocalMachine.OpenSubKey(
                            @"SOFTWARE\Wow6432Node\Microsoft\VisualStudio\SxS\VS7", false);
                        if (buildNumberKey != null)
                        {
                            object buildNumber = buildNumberKey.GetValue(
                                "15.0");
                            if (buildNumber != null)
                            {
                                // Because that value is the installation root, the relative
                                // Common7\IDE\devenv.exe is appended, for example C:\VS2017\ plus
                                // Common7\IDE\devenv.exe.
                                return Path.Combine(
                                    (string)buildNumber,
                                    @"Common7\IDE\devenv.exe");
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                }

                RegistryKey regKey = null;
                try
                {
                    // Failures of the side-by-side lookup are ignored and fall through to this
                    // key, which is also used for every other version; an exception here leaves
                    // regKey null.
                    regKey = Registry.LocalMachine.OpenSubKey(
                        string.Format(keyVisualStudioWow6432PathRoot,
                        version), false);
                }
                catch (Exception)
                {
                }

                if (regKey == null)
                {
                    // This second open is not guarded, so an exception from it reaches the caller.
                    regKey = Registry.LocalMachine.OpenSubKey(
                        string.Format(keyVisualStudioPathRoot, version), false);
                }

                if (regKey != null)
                {
                    // InstallDir already names the IDE folder, so only the file name is appended.
                    object regValue = regKey.GetValue("InstallDir");
                    if (regValue != null)
                    {
                        return Path.Combine((string)regValue, "devenv.exe");
                    }
                }
                else
                {
                    // Logged so a missing version key can be told apart in the log from a key
                    // without an InstallDir value, which returns null without logging.
                    UnhandledExceptionManager.LogHandler(
                        "GetDevenvPath-> regKey = NULL");
                }
            }
            // devenvPath is never assigned after its declaration, so every path that did not
            // return earlier yields null.
            return devenvPath;
        }

        /// <summary>
        /// Reads the iexplore.exe value from the current user's FEATURE_LOCALMACHINE_LOCKDOWN
        /// feature-control key and returns it, or 1 when the key or value is absent. A value that
        /// is not a DWORD makes the cast throw; the exception is logged and 1 is still returned
        /// because value was never reassigned.
        /// </summary>
        public static int GetAllowActiveContentToRunFilesOnMyComputer()
        {
            int value = 1;
            RegistryKey key = null;
            try
            {
                key = Registry.CurrentUser.OpenSubKey(
                    @"Software\Microsoft\Internet Explorer\Main\FeatureControl\FEATURE_LOCALMACHINE_LOCKDOWN",
                    false);
            }
            catch (Exception)
            {
            }
            if (key != null)
            {
                try
                {
                    object valueObject = key.GetValue("iexplore.exe");
                    if (valueObject != null)
                    {
                        value = (int)valueObject;
                    }
                }
                catch (Exception ex)
                {
                    UnhandledExceptionManager.LogExceptionHandler(ex);
                }
            }
            return value;
        }

        /// <summary>
        /// Writes value as the iexplore.exe DWORD on the current user's
        /// FEATURE_LOCALMACHINE_LOCKDOWN key; the key is opened but not created, so when it is
        /// absent or cannot be opened for writing nothing is stored, and a failed write is logged.
        /// </summary>
        public static void SetAllowActiveContentToRunFilesOnMyComputer(int value)
        {
            RegistryKey key = null;
            try
            {
                key = Registry.CurrentUser.OpenSubKey(
                    @"Software\Microsoft\Internet Explorer\Main\FeatureControl\FEATURE_LOCALMACHINE_LOCKDOWN",
                    true);
            }
            catch (Exception)
            {
            }
            if (key != null)
            {
                try
                {
                    key.SetValue("iexplore.exe", value);
                }
                catch (Exception ex)
                {
                    UnhandledExceptionManager.LogExceptionHandler(ex);
                }
            }
        }

        /// <summary>
        /// Derives a version string from the ambience add-in service: the string form of its
        /// ApplicationObject is returned as-is, and null is returned when the service or the object
        /// is missing or when the lookup throws (the exception is logged). GetDevenvPath(version)
        /// then trims this string to its major.minor part.
        /// </summary>
        private static string GetVisualStudioVersion()
        {
            try
            {
                IAmbienceAddInService service =
                    (IAmbienceAddInService)ServiceManager.Services.GetService(
                        typeof(IAmbienceAddInService));
                if (service != null)
                {
                    if (service.ApplicationObject != null)
                    {
                        return Convert.ToString(service.ApplicationObject);
                    }
                }
            }
            catch (Exception ex)
            {
                UnhandledExceptionManager.LogExceptionHandler(ex);
            }
            return null;
        }

        /// <summary>
        /// The root every company key hangs under, in both hives.
        /// </summary>
        private static string GetKeyPathRoot()
        {
            return "SOFTWARE";
        }

        /// <summary>
        /// The start gate of the package and the command line: they start only on 3415. The value
        /// is read under the product key, but what opens the gate is not part of this build, so
        /// no value, key or date stored here opens it.
        /// </summary>
        public static int CheckForFooValue()
        {
            // Reads "Foo" from the current-user application key with an empty default, so a
            // missing company name, key or value all read as empty.
            string stored = GetStringRegistryValue("Foo", string.Empty);
            // Any non-empty stored string gives 1 and an empty or missing one gives 0; the content
            // of the string is not compared with anything here, so "x" and a long string both give
            // 1.
            return stored.Length > 0 ? 1 : 0;
        }
    }
}
