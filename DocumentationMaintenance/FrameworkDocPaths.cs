/*
 * Builds an ordered list of folders where .NET Framework XML doc files may be found, used as the
 * fallback search for an assembly's docs. The list starts with the running runtime's folder. It
 * then runs through reference assembly folders from v4.5 down to v3.0 and ends with the installed
 * runtime folders for v2.0, v1.1 and v1.0. For each kind of reference folder, the x86 Program
 * Files variant comes before the plain one.
 */
using System;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;

namespace DocumentationMaintenance
{
    internal sealed class FrameworkDocPaths
    {
        private string[] searchPaths;

        public FrameworkDocPaths()
        {
            string frameworkFolder = "Framework";
            string referenceTail = Path.Combine("Reference Assemblies", Path.Combine("Microsoft", frameworkFolder));
            string netFrameworkReferenceTail = Path.Combine("Reference Assemblies", Path.Combine(Path.Combine("Microsoft", frameworkFolder), ".NETFramework"));
            string programFiles = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
            string runtimeTail = Path.Combine("Microsoft.NET", frameworkFolder);
            // The runtime root sits beside the system folder: with a system folder of
            // C:\Windows\System32 it is C:\Windows\Microsoft.NET\Framework.
            string runtimeRoot = Path.Combine(Path.GetDirectoryName(Environment.SystemDirectory), runtimeTail);
            string referenceLocation = Path.Combine(programFiles, referenceTail);
            // The x86 locations come from appending " (x86)" to the Program Files folder;
            // candidates that do not exist are passed over by the File.Exists checks in
            // DocCommentProvider.
            string referenceLocationX86 = Path.Combine(programFiles + " (x86)", referenceTail);
            string netFrameworkLocation = Path.Combine(programFiles, netFrameworkReferenceTail);
            string netFrameworkLocationX86 = Path.Combine(programFiles + " (x86)", netFrameworkReferenceTail);
            // Localized doc files sit in a subfolder named by the two-letter UI language, such as
            // en or de; only the v3.0 entries and one v2.0 entry use it.
            string language = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
            string version30 = Path.Combine("v3.0", language);
            string version35 = "v3.5";
            string version40 = "v4.0";
            string version45 = "v4.5";

            this.searchPaths = new string[]
            {
                RuntimeEnvironment.GetRuntimeDirectory(),
                Path.Combine(netFrameworkLocationX86, version45),
                Path.Combine(netFrameworkLocation, version45),
                Path.Combine(netFrameworkLocationX86, version40),
                Path.Combine(netFrameworkLocation, version40),
                Path.Combine(referenceLocationX86, version40),
                Path.Combine(Path.Combine(referenceLocationX86, version40), @"Profile\Client"),
                Path.Combine(referenceLocation, version40),
                Path.Combine(Path.Combine(referenceLocation, version40), @"Profile\Client"),
                Path.Combine(referenceLocationX86, version35),
                Path.Combine(referenceLocation, version35),
                Path.Combine(referenceLocationX86, version30),
                Path.Combine(referenceLocation, version30),
                Path.Combine(runtimeRoot, "v2.0.50727"),
                Path.Combine(runtimeRoot, Path.Combine("v2.0.50727", language)),
                Path.Combine(runtimeRoot, "v1.1.4322"),
                Path.Combine(runtimeRoot, "v1.0.3705")
            };
        }

        public string[] SearchPaths
        {
            get { return this.searchPaths; }
        }
    }
}
