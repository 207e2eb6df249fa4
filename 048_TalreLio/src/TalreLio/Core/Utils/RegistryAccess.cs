/*
 * Reads, writes and deletes application settings in the Windows registry, and finds the Visual
 * Studio executable. Per-user values sit under HKEY_CURRENT_USER: first the base key from
 * GetRegistryBaseKey, then a company subkey named by Constants.CompanyShortName, then an
 * application subkey named by Constants.ApplicationRegistryKey. Machine-wide values use the same
 * chain under HKEY_LOCAL_MACHINE, trying a path with WOW6432node after the base key before the
 * plain path. Failed reads return the caller's default, and most exceptions go to
 * UnhandledExceptionManager instead of being rethrown. SetCID and GetCID use the machine-wide
 * company methods to keep one generated identifier, and GetDevenvPath asks the running shell
 * before probing install keys from newest version to oldest.
 */
using System;
using Microsoft.Win32;

namespace TalreLio.Core.Utils
{
    public sealed partial class RegistryAccess
    {
        /// <summary>
        /// Private so the class can't be instantiated; every member is static and is reached
        /// through the class name.
        /// </summary>
        private RegistryAccess()
        {
        }

        /// <summary>
        /// Format string whose placeholder takes a version such as "14.0"; GetDevenvPath uses it
        /// under HKEY_LOCAL_MACHINE after the WOW6432node form finds no key.
        /// </summary>
        private const string VSRegistryBaseKeyUserFormat = @"SOFTWARE\Microsoft\VisualStudio\{0}";
        /// <summary>
        /// Same version key in the 32-bit registry view that 64-bit Windows keeps under
        /// WOW6432node; GetDevenvPath tries it first.
        /// </summary>
        private const string VSRegistryBaseKeyFormat2 = @"SOFTWARE\WOW6432node\Microsoft\VisualStudio\{0}";

        private static string registryBaseKey;

        /// <summary>
        /// Returns the named string value from the per-user application key, or defaultValue when
        /// the company name is null or empty, the application key name is null, any key in the
        /// chain is missing, or no value has exactly that name.
        /// </summary>
        public static string GetStringRegistryValue(string key, string defaultValue)
        {
            // The lookup needs a non-empty company name, because it names the middle key of the
            // path.
            if (Constants.CompanyShortName != null && Constants.CompanyShortName.Length > 0)
            {
                // Opened read-only; OpenSubKey returns null for a missing key, and each level is
                // checked before the next one is opened.
                RegistryKey baseKey = Registry.CurrentUser.OpenSubKey(GetRegistryBaseKey(), false);
                if (baseKey != null)
                {
                    RegistryKey companyKey = baseKey.OpenSubKey(Constants.CompanyShortName, false);
                    if (companyKey != null)
                    {
                        if (Constants.ApplicationRegistryKey != null)
                        {
                            RegistryKey productKey = companyKey.OpenSubKey(Constants.ApplicationRegistryKey, false);
                            if (productKey != null)
                            {
                                // These are the names of the values stored in the key, not of its
                                // subkeys, despite the variable name.
                                string[] subKeyNames = productKey.GetValueNames();
                                if (subKeyNames != null)
                                {
                                    // because GetValue(key) is case-insensitive we must make sure
                                    // the value exists with exactly this name
                                    foreach (string sub_key in subKeyNames)
                                    {
                                        // string.Equals is ordinal and case-sensitive, so a
                                        // request for "Theme" against a stored "theme" gives no
                                        // match and defaultValue is returned.
                                        if (sub_key.Equals(key))
                                        {
                                            // The cast sits outside any try block, so a value of
                                            // another registry type, such as a DWORD, throws
                                            // InvalidCastException to the caller.
                                            return (string)productKey.GetValue(key);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return defaultValue;
        }

        /// <summary>
        /// Removes the named value from the per-user application key. It does nothing when the
        /// company name is empty, a key is missing or no value matches the name exactly.
        /// </summary>
        public static void DeleteStringRegistryValue(string key)
        {
            if (Constants.CompanyShortName != null && Constants.CompanyShortName.Length > 0)
            {
                RegistryKey baseKey = Registry.CurrentUser.OpenSubKey(GetRegistryBaseKey(), false);
                if (baseKey != null)
                {
                    RegistryKey companyKey = baseKey.OpenSubKey(Constants.CompanyShortName, false);
                    if (companyKey != null)
                    {
                        if (Constants.ApplicationRegistryKey != null)
                        {
                            // Only the application key is opened writable, because it is the only
                            // one changed here.
                            RegistryKey productKey = companyKey.OpenSubKey(Constants.ApplicationRegistryKey, true);
                            if (productKey != null)
                            {
                                string[] subKeyNames = productKey.GetValueNames();
                                if (subKeyNames != null)
                                {
                                    // because GetValue(key) is case-insensitive we must make sure
                                    // the value exists with exactly this name before deleting it
                                    foreach (string sub_key in subKeyNames)
                                    {
                                        if (sub_key.Equals(key))
                                        {
                                            // Passing false to DeleteValue means no exception is
                                            // thrown if the value is already gone.
                                            productKey.DeleteValue(key, false);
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
        /// Deletes a value from the machine-wide application key, looking first under the
        /// WOW6432node path and then under the plain path.
        /// </summary>
        public static void DeleteGlobalStringRegistryValue(string key)
        {
            if (Constants.CompanyShortName != null && Constants.CompanyShortName.Length > 0)
            {
                if (Constants.ApplicationRegistryKey != null)
                {
                    RegistryKey productKey = null;

                    try
                    {
                        // With base key B, company C and application A, this opens
                        // "B\WOW6432node\C\A"; write access under HKEY_LOCAL_MACHINE may be
                        // refused, and the resulting exception is logged, not rethrown.
                        productKey = Registry.LocalMachine.OpenSubKey(string.Format(System.Globalization.CultureInfo.InvariantCulture, @"{0}\WOW6432node\{1}\{2}", GetRegistryBaseKey(), Constants.CompanyShortName, Constants.ApplicationRegistryKey), true);
                    }
                    catch (Exception _ex)
                    {
                        TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogExceptionHandler(_ex);
                    }

                    // Reached when the first path is missing or threw; the plain path "B\C\A" is
                    // tried next.
                    if (productKey == null)
                    {
                        try
                        {
                            productKey = Registry.LocalMachine.OpenSubKey(string.Format(System.Globalization.CultureInfo.InvariantCulture, @"{0}\{1}\{2}", GetRegistryBaseKey(), Constants.CompanyShortName, Constants.ApplicationRegistryKey), true);
                        }
                        catch (Exception _ex)
                        {
                            TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogExceptionHandler(_ex);
                        }
                    }

                    // When neither path could be opened, the method returns quietly with nothing
                    // deleted.
                    if (productKey != null)
                    {
                        string[] subKeyNames = productKey.GetValueNames();
                        if (subKeyNames != null)
                        {
                            // because GetValue(key) is case-insensitive we must make sure
                            // the value exists with exactly this name before deleting it
                            foreach (string sub_key in subKeyNames)
                            {
                                // The match is case-sensitive, as in DeleteStringRegistryValue, so
                                // only a value with exactly this name is removed.
                                if (sub_key.Equals(key))
                                {
                                    productKey.DeleteValue(key, false);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads a string from the machine-wide application key, trying the WOW6432node path before
        /// the plain path, and returns defaultValue whenever a key or value is missing or reading
        /// fails.
        /// </summary>
        public static string GetGlobalStringRegistryValue(string key, string defaultValue)
        {
            if (Constants.CompanyShortName != null && Constants.CompanyShortName.Length > 0)
            {
                if (Constants.ApplicationRegistryKey != null)
                {
                    RegistryKey productKey = null;

                    try
                    {
                        productKey = Registry.LocalMachine.OpenSubKey(string.Format(System.Globalization.CultureInfo.InvariantCulture, @"{0}\WOW6432node\{1}\{2}", GetRegistryBaseKey(), Constants.CompanyShortName, Constants.ApplicationRegistryKey), false);
                    }
                    catch (Exception _ex)
                    {
                        TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogExceptionHandler(_ex);
                    }

                    if (productKey == null)
                    {
                        try
                        {
                            productKey = Registry.LocalMachine.OpenSubKey(string.Format(System.Globalization.CultureInfo.InvariantCulture, @"{0}\{1}\{2}", GetRegistryBaseKey(), Constants.CompanyShortName, Constants.ApplicationRegistryKey), false);
                        }
                        catch (Exception _ex)
                        {
                            TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogExceptionHandler(_ex);
                        }
                    }

                    // Unlike the per-user getter, this one does not check the exact case of the
                    // name, so the registry's case-insensitive lookup applies.
                    if (productKey != null)
                    {
                        object val = null;
                        try
                        {
                            val = productKey.GetValue(key);
                            if (val != null)
                            {
                                // A value that is not a string makes this cast throw; the catch
                                // below logs it and defaultValue is returned.
                                return (string)val;
                            }
                        }
                        catch (Exception _ex)
                        {
                            TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogExceptionHandler(_ex);
                        }
                    }
                }
            }
            return defaultValue;
        }

        /// <summary>
        /// key is a path below the base key rather than an entry of the company chain, and value
        /// names the entry read from it. With key "X", it tries "B\WOW6432node\X" and then "B\X"
        /// under HKEY_LOCAL_MACHINE.
        /// </summary>
        public static string GetLMStringRegistryValue(string key, string value, string defaultValue)
        {
            RegistryKey productKey = null;
            try
            {
                // Errors while opening are swallowed without logging, so a key that can't be
                // opened looks the same as a missing one.
                productKey = Registry.LocalMachine.OpenSubKey(string.Format(System.Globalization.CultureInfo.InvariantCulture, @"{0}\WOW6432node\{1}", GetRegistryBaseKey(), key), false);
            }
            catch (Exception)
            {
            }
            if (productKey == null)
            {
                try
                {
                    productKey = Registry.LocalMachine.OpenSubKey(string.Format(System.Globalization.CultureInfo.InvariantCulture, @"{0}\{1}", GetRegistryBaseKey(), key), false);
                }
                catch (Exception)
                {
                }
            }

            if (productKey != null)
            {
                object val = null;
                try
                {
                    val = productKey.GetValue(value);
                    if (val != null)
                    {
                        return (string)val;
                    }
                }
                catch (Exception _ex)
                {
                    // Only errors raised while reading or casting the value are logged; in both
                    // cases defaultValue is returned.
                    TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogExceptionHandler(_ex);
                }
            }

            return defaultValue;
        }

        /// <summary>
        /// Reports whether the per-user application key exists under the base and company keys;
        /// nothing is created.
        /// </summary>
        public static bool IsRegistryKeyExist()
        {
            RegistryKey userKey = Registry.CurrentUser.OpenSubKey(GetRegistryBaseKey(), false);

            if (userKey != null)
            {
                RegistryKey companyKey = userKey.OpenSubKey(Constants.CompanyShortName, false);
                if (companyKey != null)
                {
                    RegistryKey productKey = companyKey.OpenSubKey(Constants.ApplicationRegistryKey, false);
                    if (productKey != null)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Reports whether the per-user application key holds a value with the given name. GetValue
        /// is case-insensitive here, so "theme" matches a stored "Theme", unlike the exact-name
        /// check in GetStringRegistryValue.
        /// </summary>
        public static bool IsRegistryKeyValueExist(string value)
        {
            RegistryKey userKey = Registry.CurrentUser.OpenSubKey(GetRegistryBaseKey(), false);

            if (userKey != null)
            {
                RegistryKey companyKey = userKey.OpenSubKey(Constants.CompanyShortName, false);
                if (companyKey != null)
                {
                    RegistryKey productKey = companyKey.OpenSubKey(Constants.ApplicationRegistryKey, false);
                    if (productKey != null)
                    {
                        // Any stored type counts as present; only a null from GetValue means the
                        // value is absent.
                        object subValue = productKey.GetValue(value);
                        if (subValue != null)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Stores a string in the per-user application key and creates the company and application
        /// keys if needed. The base key itself must already exist, because it is opened rather than
        /// created.
        /// </summary>
        public static void SetStringRegistryValue(string key, string strValue)
        {
            RegistryKey userKey = Registry.CurrentUser.OpenSubKey(GetRegistryBaseKey(), true);
            // CreateSubKey opens the key if it already exists and creates it otherwise, which is
            // why later reads can find it.
            RegistryKey companyKey = userKey.CreateSubKey(Constants.CompanyShortName);
            if (companyKey != null)
            {
                RegistryKey productKey = companyKey.CreateSubKey(Constants.ApplicationRegistryKey);
                if (productKey != null)
                {
                    // A string argument is stored as a REG_SZ value, which the string getters
                    // above can cast back.
                    productKey.SetValue(key, strValue);
                }
            }
        }

        /// <summary>
        /// Writes an integer directly under the per-user company key, not the application key;
        /// SetValue stores an int as a REG_DWORD.
        /// </summary>
        public static void SetCompanyIntegerRegistryValue(string key, int value)
        {
            RegistryKey userKey = Registry.CurrentUser.OpenSubKey(GetRegistryBaseKey(), true);
            RegistryKey companyKey = userKey.CreateSubKey(Constants.CompanyShortName);
            if (companyKey != null)
            {
                companyKey.SetValue(key, value);
            }
        }

        public static void DeleteCompanyRegistryValue(string key)
        {
            RegistryKey userKey = Registry.CurrentUser.OpenSubKey(GetRegistryBaseKey(), true);
            // CreateSubKey is used even for a delete, so a missing company key is created (empty)
            // before the value is removed.
            RegistryKey companyKey = userKey.CreateSubKey(Constants.CompanyShortName);
            if (companyKey != null)
            {
                // The false argument makes deleting an absent value a no-op rather than an
                // exception.
                companyKey.DeleteValue(key, false);
            }
        }

        /// <summary>
        /// Reads a string from the machine-wide company key, one level above the application key,
        /// trying the WOW6432node path before the plain one. It returns defaultValue when the
        /// company name is empty, neither key opens or the value is missing or not a string.
        /// </summary>
        public static string GetLocalMachineCompanyValue(string value, string defaultValue)
        {
            if (Constants.CompanyShortName != null && Constants.CompanyShortName.Length > 0)
            {
                RegistryKey companyKey = null;

                try
                {
                    companyKey = Registry.LocalMachine.OpenSubKey(string.Format(System.Globalization.CultureInfo.InvariantCulture, @"{0}\WOW6432node\{1}", GetRegistryBaseKey(), Constants.CompanyShortName), false);
                }
                catch (Exception _ex)
                {
                    TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogExceptionHandler(_ex);
                }

                if (companyKey == null)
                {
                    try
                    {
                        companyKey = Registry.LocalMachine.OpenSubKey(string.Format(System.Globalization.CultureInfo.InvariantCulture, @"{0}\{1}", GetRegistryBaseKey(), Constants.CompanyShortName), false);
                    }
                    catch (Exception _ex)
                    {
                        TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogExceptionHandler(_ex);
                    }
                }

                if (companyKey != null)
                {
                    object val = null;
                    try
                    {
                        val = companyKey.GetValue(value);
                        if (val != null)
                        {
                            return (string)val;
                        }
                    }
                    catch (Exception _ex)
                    {
                        TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogExceptionHandler(_ex);
                    }
                }
            }
            return defaultValue;
        }

        /// <summary>
        /// Writes a string to the machine-wide company key, using the first of the two paths that
        /// opens for writing. No key is created, so if neither path exists nothing is stored, and
        /// write failures are only logged.
        /// </summary>
        public static void SetLocalMachineCompanyValue(string name, string value)
        {
            if (Constants.CompanyShortName != null && Constants.CompanyShortName.Length > 0)
            {
                RegistryKey companyKey = null;

                try
                {
                    companyKey = Registry.LocalMachine.OpenSubKey(string.Format(System.Globalization.CultureInfo.InvariantCulture, @"{0}\WOW6432node\{1}", GetRegistryBaseKey(), Constants.CompanyShortName), true);
                }
                catch (Exception _ex)
                {
                    TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogExceptionHandler(_ex);
                }

                if (companyKey == null)
                {
                    try
                    {
                        companyKey = Registry.LocalMachine.OpenSubKey(string.Format(System.Globalization.CultureInfo.InvariantCulture, @"{0}\{1}", GetRegistryBaseKey(), Constants.CompanyShortName), true);
                    }
                    catch (Exception _ex)
                    {
                        TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogExceptionHandler(_ex);
                    }
                }

                if (companyKey != null)
                {
                    try
                    {
                        companyKey.SetValue(name, value);
                    }
                    catch (Exception _ex)
                    {
                        TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogExceptionHandler(_ex);
                    }
                }
            }
        }

        /// <summary>
        /// Machine-wide counterpart of SetStringRegistryValue. It writes into whichever application
        /// key path opens first, never creates keys, and logs any failure instead of throwing.
        /// </summary>
        public static void SetGlobalStringRegistryValue(string name, string value)
        {
            if (Constants.CompanyShortName != null && Constants.CompanyShortName.Length > 0)
            {
                if (Constants.ApplicationRegistryKey != null)
                {
                    RegistryKey productKey = null;

                    try
                    {
                        productKey = Registry.LocalMachine.OpenSubKey(string.Format(System.Globalization.CultureInfo.InvariantCulture, @"{0}\WOW6432node\{1}\{2}", GetRegistryBaseKey(), Constants.CompanyShortName, Constants.ApplicationRegistryKey), true);
                    }
                    catch (Exception _ex)
                    {
                        TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogExceptionHandler(_ex);
                    }

                    if (productKey == null)
                    {
                        try
                        {
                            productKey = Registry.LocalMachine.OpenSubKey(string.Format(System.Globalization.CultureInfo.InvariantCulture, @"{0}\{1}\{2}", GetRegistryBaseKey(), Constants.CompanyShortName, Constants.ApplicationRegistryKey), true);
                        }
                        catch (Exception _ex)
                        {
                            TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogExceptionHandler(_ex);
                        }
                    }

                    if (productKey != null)
                    {
                        try
                        {
                            productKey.SetValue(name, value);
                        }
                        catch (Exception _ex)
                        {
                            TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogExceptionHandler(_ex);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads a string from the per-user company key. Like the machine-wide reads, it tries a
        /// WOW6432node path under HKEY_CURRENT_USER first, then the plain path, and returns
        /// defaultValue on any miss or error.
        /// </summary>
        public static string GetCurrentUserCompanyValue(string value, string defaultValue)
        {
            if (Constants.CompanyShortName != null && Constants.CompanyShortName.Length > 0)
            {
                RegistryKey companyKey = null;

                try
                {
                    companyKey = Registry.CurrentUser.OpenSubKey(string.Format(System.Globalization.CultureInfo.InvariantCulture, @"{0}\WOW6432node\{1}", GetRegistryBaseKey(), Constants.CompanyShortName), false);
                }
                catch (Exception _ex)
                {
                    TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogExceptionHandler(_ex);
                }

                if (companyKey == null)
                {
                    try
                    {
                        companyKey = Registry.CurrentUser.OpenSubKey(string.Format(System.Globalization.CultureInfo.InvariantCulture, @"{0}\{1}", GetRegistryBaseKey(), Constants.CompanyShortName), false);
                    }
                    catch (Exception _ex)
                    {
                        TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogExceptionHandler(_ex);
                    }
                }

                if (companyKey != null)
                {
                    object val = null;
                    try
                    {
                        val = companyKey.GetValue(value);
                        if (val != null)
                        {
                            return (string)val;
                        }
                    }
                    catch (Exception _ex)
                    {
                        TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogExceptionHandler(_ex);
                    }
                }
            }
            return defaultValue;
        }

        /// <summary>
        /// Writes a string to the per-user company key at the first of the two paths that opens.
        /// Unlike SetCompanyIntegerRegistryValue, it creates no keys, so the company key must
        /// already exist.
        /// </summary>
        public static void SetCurrentUserCompanyValue(string name, string value)
        {
            if (Constants.CompanyShortName != null && Constants.CompanyShortName.Length > 0)
            {
                RegistryKey companyKey = null;

                try
                {
                    companyKey = Registry.CurrentUser.OpenSubKey(string.Format(System.Globalization.CultureInfo.InvariantCulture, @"{0}\WOW6432node\{1}", GetRegistryBaseKey(), Constants.CompanyShortName), true);
                }
                catch (Exception _ex)
                {
                    TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogExceptionHandler(_ex);
                }

                if (companyKey == null)
                {
                    try
                    {
                        companyKey = Registry.CurrentUser.OpenSubKey(string.Format(System.Globalization.CultureInfo.InvariantCulture, @"{0}\{1}", GetRegistryBaseKey(), Constants.CompanyShortName), true);
                    }
                    catch (Exception _ex)
                    {
                        TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogExceptionHandler(_ex);
                    }
                }

                if (companyKey != null)
                {
                    try
                    {
                        companyKey.SetValue(name, value);
                    }
                    catch (Exception _ex)
                    {
                        TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogExceptionHandler(_ex);
                    }
                }
            }
        }

        /// <summary>
        /// Gives the machine a stored identifier: a new GUID string (36 characters, such as the
        /// output of Guid.ToString()) is written as "CID" only when reading it returns an empty
        /// result, so an existing identifier is kept.
        /// </summary>
        public static void SetCID()
        {
            // The empty default also covers a key that couldn't be opened or a failed read, in
            // which case a write is attempted.
            if (GetLocalMachineCompanyValue("CID", string.Empty).Length == 0)
            {
                SetLocalMachineCompanyValue("CID", Guid.NewGuid().ToString());
            }
        }

        /// <summary>
        /// Returns the stored identifier, or an empty string when none can be read.
        /// </summary>
        public static string GetCID()
        {
            return GetLocalMachineCompanyValue("CID", string.Empty);
        }

        /// <summary>
        /// Finds the path of devenv.exe. It first asks the Visual Studio shell service for its
        /// install directory, then tries registry lookups for versions 15.0, 14.0, 12.0, 11.0,
        /// 10.0, 9.0 and 8.0 in that order, returning the first path whose file exists.
        /// </summary>
        public static string GetDevenvPath()
        {
            // ServiceManager may not hold a package service, for example outside the IDE; a null
            // result skips straight to the registry probing.
            var ps = (TalreLio.CodeObjectModel.Reflection.IPackageService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IPackageService));
            if (ps != null)
            {
                var shell = (Microsoft.VisualStudio.Shell.Interop.IVsShell)ps.GetService(typeof(Microsoft.VisualStudio.Shell.Interop.IVsShell));
                if (shell != null)
                {
                    object devEnvPath;
                    // Only devEnvPath is checked afterwards, so the shell's install directory is
                    // used whenever the call fills it in.
                    int hResult = shell.GetProperty((int)Microsoft.VisualStudio.Shell.Interop.__VSSPROPID.VSSPROPID_InstallDirectory, out devEnvPath);
                    if (devEnvPath != null)
                    {
                        return System.IO.Path.Combine(devEnvPath.ToString(), "devenv.exe");
                    }
                }
            }

            // Each probe needs both a registry hit and an existing file; a path from a key left
            // behind by an uninstalled version is skipped.
            string devenvPath = GetDevenvPath("15.0");
            if (devenvPath != null)
            {
                if (System.IO.File.Exists(devenvPath))
                {
                    return devenvPath;
                }
            }

            devenvPath = GetDevenvPath("14.0");
            if (devenvPath != null)
            {
                if (System.IO.File.Exists(devenvPath))
                {
                    return devenvPath;
                }
            }

            devenvPath = GetDevenvPath("12.0");
            if (devenvPath != null)
            {
                if (System.IO.File.Exists(devenvPath))
                {
                    return devenvPath;
                }
            }

            devenvPath = GetDevenvPath("11.0");
            if (devenvPath != null)
            {
                if (System.IO.File.Exists(devenvPath))
                {
                    return devenvPath;
                }
            }

            devenvPath = GetDevenvPath("10.0");
            if (devenvPath != null)
            {
                if (System.IO.File.Exists(devenvPath))
                {
                    return devenvPath;
                }
            }

            devenvPath = GetDevenvPath("9.0");
            if (devenvPath != null)
            {
                if (System.IO.File.Exists(devenvPath))
                {
                    return devenvPath;
                }
            }

            devenvPath = GetDevenvPath("8.0");
            if (devenvPath != null)
            {
                if (System.IO.File.Exists(devenvPath))
                {
                    return devenvPath;
                }
            }

            // Last resort: returns the 8.0 lookup without checking the file, which is null when no
            // 8.0 key or InstallDir value exists.
            return GetDevenvPath("8.0");
        }

        /// <summary>
        /// Turns a version string into a devenv.exe path from the registry, or returns null. A null
        /// or empty version is replaced by the version reported by the host application.
        /// </summary>
        public static string GetDevenvPath(string version)
        {
            if (version == null || version.Length == 0)
            {
                version = GetVersionFromAmbience();
            }

            if (version != null)
            {
                // Cuts the version to its "major.minor" prefix: majors 10, 11, 12, 14 and 15 keep
                // four characters ("14.0.25420" becomes "14.0"); other versions keep three
                // ("9.0.30729" becomes "9.0").
                if (version.Length > 2 &&
                    (version.StartsWith("10.", StringComparison.Ordinal) ||
                    version.StartsWith("11.", StringComparison.Ordinal) ||
                    version.StartsWith("12.", StringComparison.Ordinal) ||
                    version.StartsWith("14.", StringComparison.Ordinal) ||
                    version.StartsWith("15.", StringComparison.Ordinal)))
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
                ExceptionHandling.UnhandledExceptionManager.LogHandler("GetDevenvPath-> version = " + version);

                // For 15.0 the SxS\VS7 key is read first; its "15.0" value holds the install root,
                // so Common7\IDE is added before devenv.exe.
                if (version.Equals("15.0"))
                {
                    try
                    {
                        RegistryKey sxsKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Wow6432Node\Microsoft\VisualStudio\SxS\VS7", false);
                        if (sxsKey != null)
                        {
                            object installDir = sxsKey.GetValue("15.0");
                            if (installDir != null)
                            {
                                return System.IO.Path.Combine(installDir.ToString(), @"Common7\IDE\devenv.exe");
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                }

                // Reached for every other version, and for 15.0 when the SxS lookup finds nothing
                // or throws.
                RegistryKey regKey = null;
                try
                {
                    // The 32-bit registry view is tried first. Errors here are ignored, so the
                    // native path below is always tried when this one fails.
                    regKey = Registry.LocalMachine.OpenSubKey(string.Format(System.Globalization.CultureInfo.InvariantCulture,
                        RegistryAccess.VSRegistryBaseKeyFormat2, version), false);
                }
                catch (Exception)
                {
                }

                if (regKey == null)
                {
                    // This second open has no try block, so an exception here reaches the caller.
                    regKey = Registry.LocalMachine.OpenSubKey(string.Format(System.Globalization.CultureInfo.InvariantCulture,
                            RegistryAccess.VSRegistryBaseKeyUserFormat, version), false);
                }
                if (regKey != null)
                {
                    // InstallDir already points at the IDE folder, so only the executable name is
                    // appended.
                    object installDir = regKey.GetValue("InstallDir");
                    if (installDir != null)
                    {
                        devenvPath = System.IO.Path.Combine(installDir.ToString(), "devenv.exe");
                    }
                }
                else
                {
                    // Logs that neither version key opened; the method then returns null.
                    ExceptionHandling.UnhandledExceptionManager.LogHandler("GetDevenvPath-> regKey = NULL");
                }
            }
            return devenvPath;
        }

        /// <summary>
        /// Returns the Version string from the host application object through the add-in service,
        /// or null when the service or its application object is missing or the call throws.
        /// </summary>
        private static string GetVersionFromAmbience()
        {
            try
            {
                var ambienceService = (TalreLio.CodeObjectModel.Reflection.IAmbienceAddInService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IAmbienceAddInService));
                if (ambienceService != null)
                {
                    if (ambienceService.ApplicationObject != null)
                    {
                        return ambienceService.ApplicationObject.Version;
                    }
                }
            }
            catch (Exception _ex)
            {
                TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogExceptionHandler(_ex);
            }
            return null;
        }
    }
}
