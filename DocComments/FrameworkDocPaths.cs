/*
 * Builds an ordered list of directories to search for XML doc files. The configured XmlDocPath
 * comes first, then Reference Assemblies folders for framework versions from 4.5 down to 3.0 under
 * both Program Files and its " (x86)" form, then runtime folders under the Windows directory for
 * 2.0, 1.1 and 1.0. GetSearchPaths returns this array in that order.
 */
using System;
using System.Globalization;
using System.IO;

namespace DocComments
{
    /// <summary>
    /// Encapsulates the default Xml doc comment search directories.
    /// </summary>
    internal sealed class FrameworkDocPaths
    {
        private string[] searchPaths;

        public FrameworkDocPaths()
        {
            // The second root adds the .NETFramework subfolder, which the v4.0 and v4.5 entries
            // built from refAsmDir_v35 use.
            var refAssemblies = @"Reference Assemblies\Microsoft\Framework";
            var refAssm_v35=@"Reference Assemblies\Microsoft\Framework\.NETFramework";
            var progFiles = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
            // SystemDirectory is something like C:\Windows\System32, so its parent gives
            // C:\Windows\Microsoft.NET\Framework.
            var v2DotNetPath = Path.Combine(Path.GetDirectoryName(Environment.SystemDirectory), @"Microsoft.NET\Framework");
            var x86_refAsmDir=Path.Combine(progFiles,refAssemblies);
            // Appending " (x86)" to ProgramFiles gives the 32-bit Program Files folder on 64-bit
            // Windows; where that folder does not exist, File.Exists simply fails for these
            // entries.
            var x86_refAsmDir_v35=Path.Combine(progFiles+" (x86)",refAssemblies);
            var refAsmDir_v35=Path.Combine(progFiles,refAssm_v35);
            var refAsmDir_v35_x86=Path.Combine(progFiles+" (x86)",refAssm_v35);
            // A two-letter UI language such as "en", used for localized subfolders like "3.0\en".
            var culture=CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
            var frm3 = Path.Combine("3.0",culture);
            var frm3_v35="v3.5";
            var frm4="v4.0";
            var frm4_5="v4.5";

            // Array position is search priority, so a configured XmlDocPath overrides every
            // framework folder.
            var dirs=new[] {
                ConfigSettings.Default.XmlDocPath,
                Path.Combine(refAsmDir_v35_x86,frm4_5),
                Path.Combine(refAsmDir_v35,frm4_5),
                Path.Combine(refAsmDir_v35_x86,frm4),
                Path.Combine(refAsmDir_v35,frm4),
                Path.Combine(x86_refAsmDir_v35,frm4),
                Path.Combine(Path.Combine(x86_refAsmDir_v35,frm4),@"Profile\Client"),
                Path.Combine(x86_refAsmDir,frm4),
                Path.Combine(Path.Combine(x86_refAsmDir,frm4),@"Profile\Client"),
                Path.Combine(x86_refAsmDir_v35,frm3_v35),
                Path.Combine(x86_refAsmDir,frm3_v35),
                Path.Combine(x86_refAsmDir_v35,frm3),
                Path.Combine(x86_refAsmDir,frm3),
                Path.Combine(v2DotNetPath,"v2.0.50727"),
                Path.Combine(v2DotNetPath,Path.Combine("v2.0.50727", culture)),
                Path.Combine(v2DotNetPath,"v1.1.4322"),
                Path.Combine(v2DotNetPath,"v1.0.3705")
            };

            this.searchPaths=dirs;
        }

        public string[] GetSearchPaths()
        {
            // Returns the stored array itself rather than a copy, so changes a caller makes to it
            // are seen by later callers.
            return searchPaths;
        }
    }
}
