/*
 * Sets up assembly loading from the running assembly's embedded manifest resources. The static
 * constructor registers two AppDomain resolve handlers and then loads an assembly named after the
 * running assembly's simple name plus '&'. That load is served by AssemblyResolve, which reads the
 * bytes from the resource of the same name. ResourceResolve then points resource lookups at that
 * loaded assembly.
 */
using System.Reflection;
using System;
using System.IO;
using System.Security;

namespace Sentinels
{
    /// <summary>
    /// The constructor ignores its string argument.
    /// </summary>
    public class AssemblyInfoAttribute : System.Attribute {
        public AssemblyInfoAttribute(string str) {
        }
    }

    [SecuritySafeCritical]
    internal sealed class EmbeddedAssemblyLoader {
        private static readonly Assembly s_resourceAssembly;

        static EmbeddedAssemblyLoader() {
            AppDomain domain = AppDomain.CurrentDomain;
            // Both handlers are registered before Assembly.Load below, because that load depends
            // on AssemblyResolve.
            domain.ResourceResolve += new ResolveEventHandler(ResolveResourceAssembly);
            domain.AssemblyResolve += new ResolveEventHandler(ResolveAssembliesFromResources);
            Assembly wholeAssembly = Assembly.GetExecutingAssembly();
            string asmName = GetResourceMatchDllExists(wholeAssembly);
            s_resourceAssembly = Assembly.Load(asmName);
        }

        /// <summary>
        /// The body is empty; calling it only forces the static constructor to run once.
        /// </summary>
        internal static void EnsureInitialized() {
        }

        private static Assembly ResolveAssembliesFromResources(object sender, ResolveEventArgs args) {
            Assembly wholeAssembly = Assembly.GetExecutingAssembly();
            string asmName = GetResourceMatchDllExists(wholeAssembly);
            // Names that don't match get null, which lets other resolvers or the default probing
            // try.
            if (args.Name.Contains(asmName)) {
                Stream requestedAssemblyStream = wholeAssembly.GetManifestResourceStream(asmName);
                byte[] binContent = StreamBytesReader.ReadBytes(0, requestedAssemblyStream);
                return Assembly.Load(binContent);
            }
            return null;
        }

        private static string GetResourceMatchDllExists(Assembly asmResourceFind) {
            string asmFullName = asmResourceFind.FullName;
            int index = asmFullName.IndexOf(',');
            if (index >= 0) {
                asmFullName = asmFullName.Substring(0, index);
            }
            return asmFullName + '&';
        }

        private static Assembly ResolveResourceAssembly(object sender, ResolveEventArgs args) {
            if (s_resourceAssembly == null) {
                return s_resourceAssembly;
            }
            foreach (string sInExactCase in s_resourceAssembly.GetManifestResourceNames()) {
                // Only exact, case-sensitive name matches route the lookup to the loaded assembly.
                if (sInExactCase.Equals(args.Name)) {
                    return s_resourceAssembly;
                }
            }
            return null;
        }
    }
}
