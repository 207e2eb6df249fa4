using System.IO;
using TalreLio.GhostDoc;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Clears the read-only attribute of a configuration's file, so the dialog's changes can be saved; the flag tells the call before the dialog (false) from the one after it (true), and both clear it.
    /// </summary>
    internal static class FileFunctions
    {
        public static void ClearReadOnlyFile(RuleConfigurationFile file, bool afterDialog)
        {
            if (File.Exists(file.FilePath) && (File.GetAttributes(file.FilePath) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
            {
                File.SetAttributes(file.FilePath, File.GetAttributes(file.FilePath) & ~FileAttributes.ReadOnly);
            }
        }
    }
}
