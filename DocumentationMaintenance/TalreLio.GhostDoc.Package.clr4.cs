/*
 * Builds machine identifiers for the package by combining a WMI processor ID, the registry
 * Cryptography MachineGuid and a stored CID, then encoding and caching the result. MachineIdentity
 * holds static lookup tables that its static constructor fills, and its methods hand every call to
 * a shared delegate. HardwareIds computes each identifier lazily on first request and returns the
 * cached string afterwards. Its private readers log what they find, and a failed read gives an
 * empty or Guid.Empty-based value instead of an exception. RegistryReader calls advapi32 directly
 * so that a specific registry view can be chosen.
 */
namespace DocumentationMaintenance {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Management;
    using System.Text;
    using Microsoft.Win32;
    
    
    /// <summary>
    /// Static state only. Every public-facing method returns the Invoke result of a shared holder's
    /// delegate, so this class adds no caching, checks or conversion of its own.
    /// </summary>
    internal class MachineIdentity {
        private static string persistanceSettingsFolderPath;
        
        private static bool defaultsAreFixed;
        
        private static bool enableDefaultDlls;
        
        /// <summary>
        /// Starts at -1, which the static constructor sets.
        /// </summary>
        private static int generateSpecialCodepages;
        
        private static bool waitDebugger;
        
        private static string debugName;
        
        private static string getUserEmail;
        
        private static string getUserName;
        
        /// <summary>
        /// Filled with keys 0, 1 and 2. The string for key 2 comes from the same blob as the fourth
        /// licence file name.
        /// </summary>
        private static Dictionary<int, string> targetFrameworks;
        
        private static int DefaultVisibilityofDefaultDocumentation;
        
        /// <summary>
        /// Maps the four digest strings to -1, 0, 1 and 2 in that order. licenseFileNames lists the
        /// same strings in the same order, so array index i pairs with dictionary value i - 1; for
        /// example, index 0 maps to -1.
        /// </summary>
        private static readonly Dictionary<string, int> licenseFiles;
        
        private static readonly string[] licenseFileNames;
        
        /// <summary>
        /// licenseFiles is assigned only after all four entries are added, so other code never sees
        /// a partly filled dictionary through that field.
        /// </summary>
        static MachineIdentity() {
            generateSpecialCodepages = -1;
            debugName = BinaryDataUtility.ToHexDigest(BinaryDataUtility.EncodedBlobs.ResourceBlob037);
            getUserEmail = string.Empty;
            getUserName = string.Empty;
            targetFrameworks = IntKeyDictionaryFactory.Create();
            Dictionary<string, int> initializeFileNames = Singleton068.Create();
            SingletonHolder127.Add(initializeFileNames, BinaryDataUtility.ToHexDigest(BinaryDataUtility.EncodedBlobs.ResourceBlob065), -1);
            SingletonHolder127.Add(initializeFileNames, BinaryDataUtility.ToHexDigest(BinaryDataUtility.EncodedBlobs.ResourceBlob066), 0);
            SingletonHolder127.Add(initializeFileNames, BinaryDataUtility.ToHexDigest(BinaryDataUtility.EncodedBlobs.ResourceBlob067), 1);
            SingletonHolder127.Add(initializeFileNames, BinaryDataUtility.ToHexDigest(BinaryDataUtility.EncodedBlobs.ResourceBlob070), 2);
            licenseFiles = initializeFileNames;
            licenseFileNames = new string[] {
                    BinaryDataUtility.ToHexDigest(BinaryDataUtility.EncodedBlobs.ResourceBlob065),
                    BinaryDataUtility.ToHexDigest(BinaryDataUtility.EncodedBlobs.ResourceBlob066),
                    BinaryDataUtility.ToHexDigest(BinaryDataUtility.EncodedBlobs.ResourceBlob067),
                    BinaryDataUtility.ToHexDigest(BinaryDataUtility.EncodedBlobs.ResourceBlob070)};
            OptionGroup139.Add(targetFrameworks, 0, BinaryDataUtility.ToHexDigest(BinaryDataUtility.EncodedBlobs.ResourceBlob068));
            OptionGroup139.Add(targetFrameworks, 1, BinaryDataUtility.ToHexDigest(BinaryDataUtility.EncodedBlobs.ResourceBlob069));
            OptionGroup139.Add(targetFrameworks, 2, BinaryDataUtility.ToHexDigest(BinaryDataUtility.EncodedBlobs.ResourceBlob070));
        }
        
        /// <summary>
        /// Each call invokes the delegate again; nothing is stored between calls.
        /// </summary>
        private static string GetDefaultValue() {
            return SingletonHolder36.DefaultValue36.Invoke();
        }
        
        internal static bool IsHostAvailable() {
            return SingletonHolder030.Shared.Invoke();
        }
        
        internal static bool IsTrialExpired() {
            return Holder050.Current.Invoke();
        }
        
        internal static bool HasLicense() {
            return InstanceHolder014.Default.Invoke();
        }
        
        internal static string GetProductName() {
            return MigrationStep.Default.Invoke();
        }
        
        internal static string GetVersion() {
            return SelfInstanceHolder096.Instance.Invoke();
        }
        
        internal static int GetBuildNumber() {
            return IntValueHolder.Value.Invoke();
        }
        
        internal static string GetCompanyName() {
            return InstanceHolder0223.Shared.Invoke();
        }
        
        internal static int GetRetryCount() {
            return EmptyHolder01.Empty.Invoke();
        }
        
        public static string GetPublicKey() {
            return EmberPulley.Default.Invoke();
        }
        
        internal static bool IsDebugMode() {
            return Marker140.Fallback.Invoke();
        }
        
        internal static bool IsOfflineMode() {
            return GlyphMarker01.Primary.Invoke();
        }
        
        private static bool IsFeatureEnabled() {
            return Holder0902.Default090.Invoke();
        }
        
        private static ArrayList GetItems() {
            return InstanceHolder0503.Shared.Invoke();
        }
        
        /// <summary>
        /// The index is passed through unchanged; any range checking is left to the delegate.
        /// </summary>
        private static string GetText(int index) {
            return InstanceHolder017.Default.Invoke(index);
        }
    }

    internal static class HardwareIds {
        
        /// <summary>
        /// A null value means the identifier has not been computed. An empty string is not null, so
        /// an empty result is cached as well.
        /// </summary>
        public static string cachedCid;
        
        public static string cachedCid2;
        
        /// <summary>
        /// Only the first call queries WMI and the registry. Later calls return the stored string
        /// even if the hardware or the stored CID has changed, unless the public field is reset to
        /// null.
        /// </summary>
        public static string GetCid() {
            if ((cachedCid == null)) {
                cachedCid = ComputeCid();
            }
            return cachedCid;
        }
        
        public static string GetCidFallback() {
            if ((cachedCid2 == null)) {
                cachedCid2 = ComputeCidFallback();
            }
            return cachedCid2;
        }
        
        /// <summary>
        /// Builds the identifier from the processor ID, the machine ID and the stored CID.
        /// </summary>
        private static string ComputeCid() {
            // Logs the raw stored CID before encoding. GetCID is called a second time on the next
            // line to build the value.
            TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogHandler(StringConcatenator.Concat("CID:", TalreLio.Core.Utils.RegistryAccess.GetCID()));
            // Concatenation order is CPU ID, machine GUID, stored CID. If the CPU read fails it
            // contributes an empty string, and the text passed to Encode is then identical to the
            // one ComputeCidFallback builds.
            return WindowHelper2.Encode(string.Concat(getCpuId(), getMachineIdClr4(), TalreLio.Core.Utils.RegistryAccess.GetCID()));
        }
        
        /// <summary>
        /// Builds the identifier from the machine ID and the stored CID.
        /// </summary>
        private static string ComputeCidFallback() {
            TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogHandler(StringConcatenator.Concat("CID2:", TalreLio.Core.Utils.RegistryAccess.GetCID()));
            // Same as ComputeCid without the processor ID, so the result does not depend on a WMI
            // query.
            return WindowHelper2.Encode(StringConcatenator.Concat(getMachineIdClr4(), TalreLio.Core.Utils.RegistryAccess.GetCID()));
        }
        
        /// <summary>
        /// Get the wmi based CPUID
        /// </summary>
        /// <returns>CPU Processor ID string or string.Empty</returns>
        private static string getCpuId() {
            // Empty string is both the starting value and the result returned on any failure.
            string cpuString = string.Empty;
            try {
                ManagementObjectCollection moc = OptionGroup104.GetInstances(SelfInstanceHolder054.Create("Win32_Processor"));
                if ((moc != null)) {
                    ManagementObjectCollection.ManagementObjectEnumerator moe = ManagementObjectEnumeration.GetEnumerator(moc);
                    try {
                        // Stops at the first processor object with a non-null ProcessorId. On a
                        // multi-socket machine, later processors are ignored.
                        while (ReleaseNote.MoveNext(moe)) {
                            ManagementObject mo = ((ManagementObject)(CedarHinge.GetCurrent(moe)));
                            if ((HarborPulley.Equals2(cpuString, string.Empty) 
                                        && (mo != null))) {
                                // The property lookup runs twice: once for the null test and once
                                // to take the text.
                                if ((Singleton009.GetValue(Holder0122.GetItem(CrawlQueue.GetProperties(mo), "ProcessorId")) != null)) {
                                    cpuString = InstanceHolder0463.ToText(Singleton009.GetValue(Holder0122.GetItem(CrawlQueue.GetProperties(mo), "ProcessorId")));
                                    break;
                                }
                            }
                        }
                    }
                    finally {
                        // Disposes the enumerator even when a property read throws. That exception
                        // is then caught by the outer handler, and cpuString is returned as it
                        // stood.
                        if ((moe != null)) {
                            ObjectDisposer.Dispose(moe);
                        }
                    }
                }
            }
            catch (System.Exception exc) {
                TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogExceptionHandler(exc);
            }
            // The logged and returned value is the same string, possibly empty.
            TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogHandler(StringConcatenator.Concat("PID:", cpuString));
            return cpuString;
        }
        
        /// <summary>
        /// Reads the machine GUID from the registry, falling back to the 64-bit registry view.
        /// </summary>
        /// <returns>string value of the machine ID</returns>
        private static string getMachineIdClr4() {
            // Stays Guid.Empty if both reads fail, so the method still returns a well-formed GUID
            // string in that case.
            Guid hardwareId = Guid.Empty;
            try {
                // Opens the key read-only under HKEY_LOCAL_MACHINE. In a 32-bit process on 64-bit
                // Windows this goes through the redirected 32-bit view, where the value may be
                // missing.
                RegistryKey machineName = InstanceHolder1034.OpenSubKey(global::Microsoft.Win32.Registry.LocalMachine, "SOFTWARE\\Microsoft\\Cryptography", false);
                if ((machineName != null)) {
                    object regValue = SingletonHolder0523.GetValue(machineName, "MachineGuid");
                    if ((regValue != null)) {
                        // The Guid constructor throws on malformed text. The catch then skips the
                        // 64-bit fallback and leaves hardwareId empty.
                        hardwareId = new System.Guid(InstanceHolder0463.ToText(regValue));
                    }
                }
                // The 64-bit view is read only when the normal view gave no GUID.
                if ((Holder0372.AreEqual(hardwareId, System.Guid.Empty) == true)) {
                    // isDefaultValue is false here, so the read-access mask is used.
                    // ReadRegistryString throws if the key cannot be opened, and the catch below
                    // logs that.
                    object wow64 = RegistryReader.ReadRegistryString("SOFTWARE\\Microsoft\\Cryptography", "MachineGuid", false, RegistryReader.RegistryViewFlags.View64);
                    if ((wow64 != null)) {
                        hardwareId = new System.Guid(InstanceHolder0463.ToText(wow64));
                    }
                }
            }
            catch (System.Exception exc) {
                TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogExceptionHandler(exc);
            }
            // Formats with "D" (hyphenated, 36 characters) and upper-cases with the provider's
            // culture. The same text is computed again for the return value.
            TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogHandler(StringConcatenator.Concat("MID:", IronCanvas.ToUpper(SingletonHolder0352.GuidToString(ref hardwareId, "D"), CultureInfoProvider.GetCulture())));
            return IronCanvas.ToUpper(SingletonHolder0352.GuidToString(ref hardwareId, "D"), CultureInfoProvider.GetCulture());
        }
        
        /// <summary>
        /// Reads string values from the local machine registry in a chosen registry view.
        /// </summary>
        private static class RegistryReader {
            
            /// <summary>
            /// The opened key handle comes back as an int and is passed straight to
            /// RegQueryValueEx.
            /// </summary>
            [global::System.Runtime.InteropServices.DllImport("advapi32.dll", EntryPoint="RegOpenKeyEx", CharSet=global::System.Runtime.InteropServices.CharSet.Auto)]
            private static extern int RegOpenKeyEx(nuint hKey, string subKey, int options, int sam, out int phkResult);
            
            [global::System.Runtime.InteropServices.DllImport("advapi32.dll", EntryPoint="RegQueryValueEx")]
            private static extern int RegQueryValueEx(int hKey, string lpValueName, int lpReserved, ref uint lpType, System.Text.StringBuilder lpData, ref uint lpcbData);
            
            /// <summary>
            /// 0x80000002 is the predefined Win32 HKEY_LOCAL_MACHINE handle, so every key path here
            /// is relative to that hive.
            /// </summary>
            private static nuint rootKeyLocalMachine = new System.UIntPtr(2147483650u);
            
            /// <summary>
            /// Reads a value under HKEY_LOCAL_MACHINE; throws if the key cannot be opened.
            /// </summary>
            public static string ReadRegistryString(string keyPath, string valueName, bool isDefaultValue, RegistryViewFlags view) {
                // Read (131097, 0x20019) matches the Win32 KEY_READ mask.
                int access = ((int)(RegistryAccessRights.Read));
                if (isDefaultValue) {
                    access = ((int)(RegistryAccessRights.Query));
                }
                int rkey;
                // The view flag is OR'd into the access mask. 256 (0x100) and 512 (0x200) are
                // KEY_WOW64_64KEY and KEY_WOW64_32KEY, which choose the registry view regardless
                // of process bitness.
                int openStatus = RegOpenKeyEx(rootKeyLocalMachine, keyPath, 0, access | ((int)(view)), out rkey);
                // Any nonzero Win32 status becomes an exception that wraps the status code.
                if ((openStatus != 0)) {
                    throw Holder061.CreateException("Exception encountered opening registry key.", OptionGroup68.CreateInnerException(openStatus));
                }
                uint type = 0;
                // One buffer of 1024 characters is allocated up front. The value's text is
                // whatever the StringBuilder holds after the query.
                uint keyValueSize = 1024;
                System.Text.StringBuilder keyValue = Holder0702.CreateStringBuilder(1024);
                int queryStatus = RegQueryValueEx(rkey, valueName, 0, ref type, keyValue, ref keyValueSize);
                return InstanceHolder0463.ToText(keyValue);
            }
            
            public enum RegistryAccessRights : int {
                Read = 131097,
                Query = 131078,
            }
            
            /// <summary>
            /// Default (0) adds no flag, so the process's own view is used.
            /// </summary>
            public enum RegistryViewFlags : int {
                Default = 0,
                View64 = 256,
                View32 = 512,
            }
        }
    }
}
