/*
 * Finds interop assemblies for COM type libraries by reading the type-library registration under
 * HKEY_CLASSES_ROOT\TypeLib. A GUID string is mapped to one version subkey, from which the primary
 * interop assembly name or the registered win32 path is read. FindInteropAssemblyPath requires
 * that registration to exist, then builds the conventional Interop. or AxInterop. file name and
 * probes the release and debug output folders.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using TalreLio.CodeObjectModel.Reflection;

namespace ErrorReporting
{
    internal sealed class InteropNameResolver
    {
        #region Public methods

        public string GetPrimaryInteropAssemblyName(string guid)
        {
            var key = OpenTypeLibKey(guid);

            if (key == null) return null;

            return (string)key.GetValue("PrimaryInteropAssemblyName");
        }

        public string FindInteropAssemblyPath(
            IProject project,
            string name,
            string guid,
            string type,
            string debugPath,
            string releasePath)
        {
            RegistryKey typeKey = OpenTypeLibKey(guid);

            // Returns null when the type library is not registered, but an empty string when it is
            // registered and no built assembly is found.
            if (typeKey == null || GetTypeLibPath(typeKey) == null)
            {
                return null;
            }

            string assemblyName = string.Empty;

            // Only the "tlbimp" kind gets the Interop. prefix; any other kind string, including
            // "primary", is treated as an ActiveX import, so name "Excel" gives
            // "AxInterop.Excel.dll".
            if (type.Equals(InteropKinds.TlbImpKind))
            {
                assemblyName = string.Format("Interop.{0}.dll", name);
            }
            else
            {
                assemblyName = string.Format("AxInterop.{0}.dll", name);
            }

            string debugFileName = Path.Combine(debugPath, assemblyName);
            string releaseFileName = Path.Combine(releasePath, assemblyName);

            // The release folder is probed before the debug folder, so a release build wins when
            // both exist.
            if (File.Exists(releaseFileName)) return releaseFileName;
            if (File.Exists(debugFileName)) return debugFileName;

            return string.Empty;
        }
        #endregion

        #region Private methods

        RegistryKey OpenTypeLibKey(string key)
        {
            var typeLibKey = Registry.ClassesRoot.OpenSubKey("TypeLib");

            // Everything before the first '{' is discarded, so the GUID may carry a prefix; a
            // string with no brace cannot be looked up.
            int index = key.IndexOf('{');

            if (index < 0) return null;

            RegistryKey versionKey =
                typeLibKey.OpenSubKey(key.Substring(index, key.Length - index));
            if (versionKey == null) return null;

            string[] versionNames = versionKey.GetSubKeyNames();
            if (versionNames.Length == 0) return null;

            // Takes the last name in the returned version list, without comparing version numbers.
            string name = versionNames[versionNames.Length - 1];

            return versionKey.OpenSubKey(name);
        }

        string GetTypeLibPath(RegistryKey typeKey)
        {
            string[] subKeyNames = typeKey.GetSubKeyNames();

            if (subKeyNames == null || subKeyNames.Length == 0) return null;

            for (int i = 0; i < subKeyNames.Length; i++)
            {
                try
                {
                    // Numeric subkeys are locale ids; non-numeric entries such as FLAGS or HELPDIR
                    // are skipped.
                    int.Parse(subKeyNames[i]);
                }
                catch (FormatException)
                {
                    continue;
                }

                RegistryKey localeKey = typeKey.OpenSubKey(subKeyNames[i]);

                RegistryKey pathKey = localeKey.OpenSubKey("win32");

                if (pathKey != null && pathKey.GetValue(null) != null)
                {
                    return pathKey.GetValue(null).ToString();
                }

                // The search ends at the first locale key, so a win32 path registered under a
                // later locale is not seen.
                return null;
            }

            return null;
        }

        sealed class InteropKinds
        {
            public const string PrimaryKind = "primary";
            public const string TlbImpKind = "tlbimp";
            public const string AxImpKind = "aximp";
        }

        /// <summary>
        /// Importer callback that ignores every event and resolves no referenced type library,
        /// returning null.
        /// </summary>
        sealed class ImporterNotifySink : ITypeLibImporterNotifySink
        {
            public void ReportEvent(ImporterEventKind eventKind, int eventCode, string eventMsg)
            {
            }

            public System.Reflection.Assembly ResolveRef(object typeLib)
            {
                return null;
            }
        }
        #endregion
    }
}
