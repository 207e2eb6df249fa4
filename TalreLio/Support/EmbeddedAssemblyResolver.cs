using System;
using System.Reflection;
using System.IO;

namespace Support {
    /// <summary>
    /// Loads a helper library from an embedded, compressed resource on the runtime's request.
    /// </summary>
    internal sealed class EmbeddedAssemblyResolver {

        static readonly Assembly _vsAssembly;

        /// <summary>
        /// Hooks both resolve events before the Assembly.Load below, so that load is served by the
        /// assembly handler.
        /// </summary>
        static EmbeddedAssemblyResolver() {
            AppDomain currentDomain = AppDomain.CurrentDomain;
            currentDomain.ResourceResolve += ResolveFromVisualStudioDirectoryTypes;
            currentDomain.AssemblyResolve += ResolveFromVisualStudioDirectory;

            Assembly thisAssembly = Assembly.GetExecutingAssembly();
            string vsAsmName = GetSafeFusionName(thisAssembly);
            _vsAssembly = Assembly.Load(vsAsmName);
        }

        /// <summary>
        /// Empty on purpose: calling it forces the static constructor to run once.
        /// </summary>
        internal static void EnsureInitialized() {
        }

        private static Assembly ResolveFromVisualStudioDirectory(object sender, ResolveEventArgs args) {
            Assembly thisAssembly = Assembly.GetExecutingAssembly();
            string vsAsmName = GetSafeFusionName(thisAssembly);
            // Prefix match, so any requested name beginning with the resource name is answered.
            if (args.Name.StartsWith(vsAsmName)) {
                Stream stream = thisAssembly.GetManifestResourceStream(vsAsmName);
                byte[] data = EmbeddedStreamDecoder.ReadCompressedBytes(0, stream);
                return Assembly.Load(data);
            }

            return null;
        }

        /// <summary>
        /// Keeps only the simple name before the first comma and appends '&amp;'; for "Foo,
        /// Version=..." this gives "Foo&amp;", also used as the resource name.
        /// </summary>
        private static string GetSafeFusionName(Assembly asm) {
            string fusionName = asm.FullName;

            int pos = fusionName.IndexOf(',');
            if (pos >= 0) {
                fusionName = fusionName.Substring(0, pos);
            }

            return fusionName + '&';
        }

        private static Assembly ResolveFromVisualStudioDirectoryTypes(object sender,
            ResolveEventArgs args) {
            // Answers a resource request only when the loaded library lists that exact resource
            // name.
            if (_vsAssembly != null) {
                foreach (string resourceName in _vsAssembly.GetManifestResourceNames()) {
                    if (resourceName != args.Name) {
                        continue;
                    }

                    return _vsAssembly;
                }

                return null;
            }

            return _vsAssembly;
        }

    }

}
