/*
 * Reads and writes string settings in the Windows registry under a company key path returned by
 * GetCompanyKeyPath. Machine-wide values go under HKEY_LOCAL_MACHINE and per-user values under
 * HKEY_CURRENT_USER, with a product segment from InstanceHolder0312.Invoke() and a deeper level
 * named by GhostDoc.VersionIndependentNameShort. Lookups that have a WOW6432node variant try that
 * path first, then the direct path. Write paths that cannot open an existing key pass the nearest
 * opened parent and the missing segment to SingletonHolder0132.Call and use the key it returns.
 * Exceptions are logged through ExceptionLogger.Log with a step-specific tag and are not rethrown;
 * callers see a default value, -1, false, or no write instead.
 */
using System;
using TalreLio.GhostDoc.Platform;
using Microsoft.Win32;
using System.Windows.Forms;

namespace DocComments
{
    internal partial class RegistrySettings
    {
        public RegistrySettings()
        {
        }

           #region Static registry functions

        /// <summary>
        /// Shared instance created when the type is first initialized; GetInstance hands out this
        /// same object on every call.
        /// </summary>
        private static RegistrySettings instance = new RegistrySettings();

        public static RegistrySettings GetInstance()
        {
            return instance;
        }

  private static string valueName;
        /// <summary>
        /// Returns string.Empty, the default passed here, when the "CID" value or its key cannot be
        /// read.
        /// </summary>
        public string GetCompanyId()
        {
            return ReadLocalMachineValue("CID", string.Empty);
        }

        /// <summary>
        /// Writes a new "CID" only when the current read yields an empty string, so an existing
        /// value is kept across calls.
        /// </summary>
        public void EnsureCompanyId()
        {
            // A missing key, a missing value, a logged read error, or a stored empty string all
            // give Length 0 here and lead to a write.
            if (ReadLocalMachineValue("CID", string.Empty).Length == 0)
            {
                // The new identifier is whatever SingletonHolder0482.Invoke() returns, turned into
                // text with ToString.
                WriteLocalMachineValue("CID", SingletonHolder0482.Invoke().ToString());
            }
        }

        /// <summary>
        /// Looks up a value directly under the company\product key, where the product segment is
        /// InstanceHolder0312.Invoke(), and returns defaultValue whenever no string is obtained.
        /// </summary>
        public static string ReadLocalMachineValue(string name, string defaultValue)
        {
            Microsoft.Win32.RegistryKey localMachineCompanyKey = null;

            try
            {
                // The WOW6432node variant is opened read-only and tried first. Example: if
                // GetCompanyKeyPath() returned "Software\A" and the product segment were "B", this
                // opens "Software\A\WOW6432node\B".
                localMachineCompanyKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(string.Format(CultureInfo.InvariantCulture, "{0}\\WOW6432node\\{1}", new object[] {
                        GetCompanyKeyPath(),
                        InstanceHolder0312.Invoke() }));

            }
            catch (System.Exception e)
            {
                ExceptionLogger.Log("GetLocalMachineCompanyValue", e);
            }

            // Reached when the first open found no key or threw; the direct "{0}\{1}" path is
            // tried next.
            if (localMachineCompanyKey == null)
            {
                try
                {
                    localMachineCompanyKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(string.Format(CultureInfo.InvariantCulture, "{0}\\{1}", new object[] { GetCompanyKeyPath(), InstanceHolder0312.Invoke() }));
                }
                catch (System.Exception e)
                {
                    ExceptionLogger.Log("GetLocalMachineCompanyValue", e);
                }
            }

            // With neither path opened, no read is attempted and the method falls through to
            // defaultValue.
            if (localMachineCompanyKey != null)
            {

                object result = null;

                try
                {
                    // A null result means the value is absent, which also ends in defaultValue; a
                    // non-null result is cast to string, and a failing cast is caught and logged
                    // below.
                    result = InstanceHolder0753.Call(localMachineCompanyKey, name);

                    if (result != null)
                    {

                        return (string)result;
                    }

                }
                catch (System.Exception e)
                {
                    ExceptionLogger.Log("GetLocalMachineCompanyValue", e);

                }
            }

            // Shared exit for a missing key, a missing value, and any logged exception.
            return defaultValue;
        }

        /// <summary>
        /// Tries four ways in turn to get a writable key, each only if the earlier ones gave null,
        /// then writes with ConfigHolder014.Call. If all four fail, nothing is written and the
        /// caller is not told.
        /// </summary>
        public static void WriteLocalMachineValue(string name, string value)
        {
            Microsoft.Win32.RegistryKey localMachineCompanyKey = null;

            try
            {
                // Passing true opens the key with write access; the WOW6432node path is tried
                // first, as in ReadLocalMachineValue.
                localMachineCompanyKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(string.Format(CultureInfo.InvariantCulture, "{0}\\WOW6432node\\{1}", new object[] {
                        GetCompanyKeyPath(),
                        InstanceHolder0312.Invoke() }), true);
            }
            catch (System.Exception e)
            {
                ExceptionLogger.Log("SetLocalMachineCompanyValue1", e);
            }

            // Second attempt: the direct company\product path with write access.
            if (localMachineCompanyKey == null)
            {
                try
                {
                    localMachineCompanyKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(string.Format(CultureInfo.InvariantCulture, "{0}\\{1}", new object[] { GetCompanyKeyPath(), InstanceHolder0312.Invoke() }), true);
                }
                catch (System.Exception e)
                {
                    ExceptionLogger.Log("SetLocalMachineCompanyValue2", e);
                }
            }

            // Third attempt: open company\WOW6432node and pass it with the product segment to
            // SingletonHolder0132.Call, keeping the key it returns.
            if (localMachineCompanyKey == null)
            {

                try
                {


                    localMachineCompanyKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(string.Format(CultureInfo.InvariantCulture, "{0}\\WOW6432node", new object[] { GetCompanyKeyPath() }), true);

                    if (localMachineCompanyKey != null)
                    {
                        localMachineCompanyKey = SingletonHolder0132.Call(localMachineCompanyKey, InstanceHolder0312.Invoke());
                    }
                }
                catch (System.Exception e)
                {
                    ExceptionLogger.Log("SetLocalMachineCompanyValue3", e);
                }
            }

            // Last attempt: open the company key itself and go through SingletonHolder0132.Call
            // the same way, so only GetCompanyKeyPath() has to exist already.
            if (localMachineCompanyKey == null)
            {

                try
                {


                    localMachineCompanyKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(string.Format(CultureInfo.InvariantCulture, "{0}", new object[] {
GetCompanyKeyPath()
}), true);

                    if (localMachineCompanyKey != null)
                    {

                        localMachineCompanyKey = SingletonHolder0132.Call(localMachineCompanyKey, InstanceHolder0312.Invoke());

                    }
                }
                catch (System.Exception e)
                {
                    ExceptionLogger.Log("SetLocalMachineCompanyValue4", e);

                }
            }

            // The write runs once, on whichever attempt produced a key; a failing write is logged
            // with its own tag.
            if (localMachineCompanyKey != null)
            {

                try
                {
                    ConfigHolder014.Call(localMachineCompanyKey, name, value);

                }
                catch (System.Exception e)
                {
                    ExceptionLogger.Log("SetLocalMachineCompanyValue5", e);
                }
            }
        }

        /// <summary>
        /// Reads a value from the third-level key company\product\VersionIndependentNameShort in
        /// HKEY_LOCAL_MACHINE. Unlike ReadLocalMachineValue and GetVersion, only the direct path is
        /// tried here, with no WOW6432node variant.
        /// </summary>
        public static string GetGlobalStringValue(string name, string defaultValue)
        {
            // A null or empty product segment skips every registry access and returns
            // defaultValue.
            if (InstanceHolder0312.Invoke() != null)
            {

                if (InstanceHolder0312.Invoke().Length > 0)
                {

                    Microsoft.Win32.RegistryKey productRegistryKey = null;

                    if (productRegistryKey == null)
                    {
                        try
                        {

                            // Opened read-only (false); an exception leaves the key null, so the
                            // method goes on to return defaultValue.
                            productRegistryKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(string.Format(CultureInfo.InvariantCulture, "{0}\\{1}\\{2}", new object[] {  GetCompanyKeyPath(),
                                      InstanceHolder0312.Invoke(),  GhostDoc.VersionIndependentNameShort }), false);
                        }
                        catch (System.Exception e)
                        {
                            ExceptionLogger.Log("GetGlobalStringRegistryValue1", e);
                        }
                    }


                    if (productRegistryKey != null)
                    {
                        object result = null;

                        try
                        {
                            // A null result means the value is missing; a non-null result is cast
                            // to string, and a failing cast is caught and logged below.
                            result = InstanceHolder0753.Call(productRegistryKey, name);

                            if (result != null)
                            {
                                return (string)result;
                            }
                        }
                        catch (System.Exception e)
                        {
                            ExceptionLogger.Log("GetGlobalStringRegistryValue2", e);
                        }
                    }
                }
            }



            return defaultValue;
        }

        /// <summary>
        /// Writes to the machine-wide company\product\VersionIndependentNameShort key and does
        /// nothing when the product segment is null or empty.
        /// </summary>
        public void SetGlobalStringValue(string name, string value)
        {

            if (InstanceHolder0312.Invoke() != null)
            {

                if (InstanceHolder0312.Invoke().Length > 0)
                {
                    Microsoft.Win32.RegistryKey productRegistryKey = null;

                    if (productRegistryKey == null)
                    {
                        try
                        {

                            // First choice: the full three-level path, opened with write access.
                            productRegistryKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(string.Format(CultureInfo.InvariantCulture, "{0}\\{1}\\{2}", new object[]
                        {
                           GetCompanyKeyPath(),
                            InstanceHolder0312.Invoke(),

                       GhostDoc.VersionIndependentNameShort
                        }), true);


                        }
                        catch (System.Exception e)
                        {
                            ExceptionLogger.Log("SetGlobalStringRegistryValue2", e);
                        }
                    }

                    // Fallback when the full path is unavailable: start from a shorter existing
                    // key and pass each missing level to SingletonHolder0132.Call.
                    if (productRegistryKey == null)
                    {
                        try
                        {
                            productRegistryKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(string.Format(CultureInfo.InvariantCulture, "{0}\\{1}", new object[]
                        {
                           GetCompanyKeyPath(),
                            InstanceHolder0312.Invoke()
                        }), true);

                            if (productRegistryKey != null)
                            {
                                // The product key exists, so only the VersionIndependentNameShort
                                // level goes through SingletonHolder0132.Call.
                                productRegistryKey = SingletonHolder0132.Call(productRegistryKey, GhostDoc.VersionIndependentNameShort);
                            }
                            else

                            {
                                // This branch skips the formatting through string.Format and
                                // passes GetCompanyKeyPath directly.
                                Microsoft.Win32.RegistryKey productRegistryKeyRoot = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(GetCompanyKeyPath(), true);

                                if (productRegistryKeyRoot != null)
                                {
                                    // The two missing levels are handled in order, product segment
                                    // first, because each call needs the key returned by the one
                                    // before it.
                                    productRegistryKeyRoot = SingletonHolder0132.Call(productRegistryKeyRoot, InstanceHolder0312.Invoke());
                                    productRegistryKey = SingletonHolder0132.Call(productRegistryKeyRoot, GhostDoc.VersionIndependentNameShort);
                                }
                            }
                        }
                        catch (System.Exception e)
                        {
                            ExceptionLogger.Log("SetGlobalStringRegistryValue4", e);
                        }
                    }

                    // If every attempt left the key null, the value is silently not written.
                    if (productRegistryKey != null)
                    {

                        try
                        {
                            ConfigHolder014.Call(productRegistryKey, name, value);
                        }
                        catch (System.Exception e)
                        {
                            ExceptionLogger.Log("SetGlobalStringRegistryValue5", e);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Per-user counterpart of SetGlobalStringValue under HKEY_CURRENT_USER. It has no
        /// WOW6432node path, and it has no step that starts from the company key alone, so nothing
        /// is written unless company\product already exists.
        /// </summary>
        public void SetCurrentUserStringValue(string name, string value)
        {

            if (InstanceHolder0312.Invoke() != null)
            {

                if (InstanceHolder0312.Invoke().Length > 0)
                {

                    Microsoft.Win32.RegistryKey productRegistryKey = null;


                    if (productRegistryKey == null)
                    {


                        try
                        {

                            // First choice: the full three-level per-user path, opened with write
                            // access.
                            productRegistryKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(string.Format(CultureInfo.InvariantCulture, "{0}\\{1}\\{2}", new object[]
                        {
                           GetCompanyKeyPath(),
                            InstanceHolder0312.Invoke(),

                        GhostDoc.VersionIndependentNameShort}), true);


                        }
                        catch (System.Exception e)
                        {
                            ExceptionLogger.Log("SetStringRegistryValue2", e);
                        }
                    }

                    // Fallback: open company\product and go through SingletonHolder0132.Call for
                    // the last level.
                    if (productRegistryKey == null)
                    {
                        try
                        {

                            productRegistryKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(string.Format(CultureInfo.InvariantCulture, "{0}\\{1}", new object[]
                        {
                           GetCompanyKeyPath(),
                            InstanceHolder0312.Invoke()
                        }), true);


                            if (productRegistryKey != null)
                            {
                                productRegistryKey = SingletonHolder0132.Call(productRegistryKey, GhostDoc.VersionIndependentNameShort);
                            }
                        }
                        catch (System.Exception e)
                        {
                            ExceptionLogger.Log("SetStringRegistryValue4", e);
                        }
                    }

                    // Reached with null when neither open succeeded, in which case nothing is
                    // written.
                    if (productRegistryKey != null)
                    {

                        try
                        {
                            ConfigHolder014.Call(productRegistryKey, name, value);
                        }
                        catch (System.Exception e)
                        {
                            ExceptionLogger.Log("SetStringRegistryValue5", e);
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Gets the major version of the installed product from the machine-wide registry key.
        /// </summary>
        /// <returns>
        /// The major version number, or -1 on fail.
        /// </returns>
        internal int GetVersion()
        {
            // A null or empty product segment skips the registry and returns -1.
            if (InstanceHolder0312.Invoke() != null)
            {

                if (InstanceHolder0312.Invoke().Length > 0)
                {

                    Microsoft.Win32.RegistryKey productRegistryKey = null;

                    try
                    {
                        // Read-only lookups try the WOW6432node path first, then the direct path
                        // below.
                        productRegistryKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(string.Format(CultureInfo.InvariantCulture, "{0}\\WOW6432node\\{1}\\{2}", new object[] {  GetCompanyKeyPath(),
                                InstanceHolder0312.Invoke(),  GhostDoc.VersionIndependentNameShort }), false);
                    }
                    catch (System.Exception e)
                    {
                        ExceptionLogger.Log("GetVersion", e);
                    }

                    if (productRegistryKey == null)
                    {
                        try
                        {
                            productRegistryKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(string.Format(CultureInfo.InvariantCulture, "{0}\\{1}\\{2}", new object[] {  GetCompanyKeyPath(),
                                    InstanceHolder0312.Invoke(),  GhostDoc.VersionIndependentNameShort }), false);
                        }
                        catch (System.Exception e)
                        {
                            ExceptionLogger.Log("GetVersion", e);
                        }
                    }


                    if (productRegistryKey != null)
                    {
                        // The value named by RegistryValueNames for Version2 is read with
                        // string.Empty as default, so a missing value gives an empty string and
                        // falls through to -1.
                        string version_number = (string)SingletonHolder0412.Call(productRegistryKey, RegistryValueNames.GetName(RegistryValueNames.ValueNameKeys.Version2), string.Empty);

                        if (version_number != null)
                        {

                            if (version_number.Length > 0)
                            {

                                // A dot is required at index 1 or later. Example: "12.3.4" has its
                                // first dot at index 2, so "12" is taken; ".5" (dot at 0) and "12"
                                // (no dot, IndexOf gives -1) both end in -1.
                                if (version_number.IndexOf('.') > 0)
                                {

                                    int version;

                                    // Only the part cut out by Substring is parsed. If
                                    // InstanceHolder065 rejects it, the method falls through to
                                    // -1.
                                    if (InstanceHolder065.Invoke(version_number.Substring(0, version_number.IndexOf('.')), out version))
                                    {
                                        return version;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Shared result for an empty product segment, a missing key or value, a string without
            // a usable dot, and a rejected leading part.
            return -1;
        }


        /// <summary>
        /// Walks HKEY_CURRENT_USER one level at a time, read-only, and returns true only if the
        /// company, product and VersionIndependentNameShort keys all exist.
        /// </summary>
        public bool IsCurrentUserRegistryKeyPresent()
        {
                     // This method has no try/catch, so an exception from OpenSubKey reaches the
                     // caller instead of being logged.
                     Microsoft.Win32.RegistryKey productRegistryKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(GetCompanyKeyPath(), false);


                        if (productRegistryKey != null)
                        {
                            // Each step opens the next level from the key found by the step
                            // before; the first null ends the walk with false.
                            productRegistryKey = productRegistryKey.OpenSubKey(InstanceHolder0312.Invoke(), false);

                            if (productRegistryKey != null)
                            {

                                productRegistryKey = productRegistryKey.OpenSubKey(GhostDoc.VersionIndependentNameShort, false);
                                if (productRegistryKey != null)
                                {
                                    return true;

                                }
                            }
                        }

            return false;
        }


        /// <summary>
        /// Returns true if company\product\VersionIndependentNameShort exists under
        /// HKEY_LOCAL_MACHINE, by either the WOW6432node path or the direct path; a null or empty
        /// product segment gives false.
        /// </summary>
        public bool HasGlobalRegistryKey()
        {


            if (InstanceHolder0312.Invoke() != null)
            {

                if (InstanceHolder0312.Invoke().Length > 0)
                {
                    Microsoft.Win32.RegistryKey productRegistryKey = null;

                    try
                    {
                         productRegistryKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(string.Format(CultureInfo.InvariantCulture, "{0}\\WOW6432node\\{1}\\{2}", new object[] {  GetCompanyKeyPath(),
                                InstanceHolder0312.Invoke(),  GhostDoc.VersionIndependentNameShort }), false);
                    }
                    catch (System.Exception e)
                    {
                        ExceptionLogger.Log("IsGlobalRegistryKeyExist", e);
                    }

                    // A hit on the WOW6432node path returns at once, so the direct path is checked
                    // only when this one gives null or throws.
                    if (productRegistryKey != null)
                    {
                        return true;
                    }

                    if (productRegistryKey == null)
                    {

                        try
                        {
                             productRegistryKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(string.Format(CultureInfo.InvariantCulture, "{0}\\{1}\\{2}", new object[] {  GetCompanyKeyPath(),
                                    InstanceHolder0312.Invoke(),  GhostDoc.VersionIndependentNameShort }), false);
                        }
                        catch (System.Exception e)
                        {
                            ExceptionLogger.Log("IsGlobalRegistryKeyExist", e);
                        }
                    }

                    if (productRegistryKey != null)
                    {
                        return true;
                    }
                }
            }

            // Reached when the product segment is null or empty, or when both lookups gave null.
            return false;
        }


        #endregion
    }
}
